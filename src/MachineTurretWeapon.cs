/*
 * Aims a machine's turret and then its barrel at the weapon target before firing, and returns both
 * to rest afterwards. With objectFacingZDirection, LeanTween rotates the turret and then the
 * barrel's Z angle, and the last tween sets fireIsReady. Otherwise Update slerps the turret, then
 * the barrel, a step each frame until each is close enough. PrepareStartShoot leaves idle mode and
 * starts aiming, Update fires once ready, OnEndShoot schedules the return to rest, and Set snaps
 * both parts to rest and clears the flags.
 */
using UnityEngine;

public class MachineTurretWeapon : MachineWeapon {
	public GameObject turret;
	public GameObject barrelHolder;
	/// <summary>
	/// Rest yaw in degrees, used by Set and by the manual restore.
	/// </summary>
	public float turretHolderRotation = -180;
	/// <summary>
	/// Rest Z angle of the barrel, used by Set only in Z-facing mode.
	/// </summary>
	public float barrelHolderRotation;
	public bool objectFacingZDirection;
	public AudioSource turretRotationSound;

	/// <summary>
	/// True while not aiming; in manual mode Update then counts down and eases back to rest.
	/// </summary>
	private bool idleMode = true;
	protected Vector3 positionForWeaponTargetZeroY;

	/// <summary>
	/// Aim progress: the barrel starts turning only once the turret is done.
	/// </summary>
	private bool turretRotated;
	private bool barrelRotated;

	/// <summary>
	/// Seconds left before the manual restore; OnEndShoot sets it to 2.
	/// </summary>
	private float restoreTurretRoataionDelayTime;

	/// <summary>
	/// Captured in Start and used as targets by the LeanTween restore.
	/// </summary>
	private Quaternion turretOrgRotation;
	private Quaternion barrelHolderOrgRotation;

	Vector3 tempVec = new Vector3();

	public override void Start () {
		base.Start ();
		// The turret only yaws, so aiming uses the target at the turret's own height, while the
		// barrel uses the full target position.
		positionForWeaponTargetZeroY = positionForWeaponTarget;
		positionForWeaponTargetZeroY.y = turret.transform.position.y;
		if (turret != null) {
			turretOrgRotation = turret.transform.localRotation;
		}
		if (barrelHolder != null) {
			barrelHolderOrgRotation = barrelHolder.transform.localRotation;
		}
	}

	/// <summary>
	/// Clearing fireIsReady keeps Update from firing until aiming completes.
	/// </summary>
	public override void PrepareStartShoot () {
		idleMode = false;
		fireIsReady = false;

		MakeRotateTurretAndBarrelToRatate ();
	}

	private void MakeRotateTurretAndBarrelToRatate () {
		if (turretRotationSound != null) {
			turretRotationSound.Play ();
		}

		if (objectFacingZDirection) {
			RotateWithLeanTween ();
		} else {
			// Manual mode: Update performs the turning step by step.
			turretRotated = false;
			barrelRotated = false;
		}
	}

	private void RotateWithLeanTween () {
		Quaternion targetRotation = Quaternion.LookRotation (positionForWeaponTargetZeroY - turret.transform.position);

		// Turret turns over 2 seconds, then rotateBarrelZ starts the barrel.
		LeanTween.rotateLocal (turret, targetRotation.eulerAngles, 2).setOnComplete (rotateBarrelZ);

	}

	private void rotateBarrelZ () {
		if (turretRotationSound != null) {
			turretRotationSound.Stop ();
		}

		Quaternion targetRotation = Quaternion.LookRotation (positionForWeaponTarget - barrelHolder.transform.position);
		// A look rotation has no roll: its pitch is the barrel's angle.
		LeanTween.rotateZ (barrelHolder, targetRotation.eulerAngles.x, 0.5f).setOnComplete (()=>{
			// Firing is allowed only after both tweens have finished.
			turretRotated = true;
			barrelRotated = true;
			fireIsReady = true;
		}
		);
	}


	private void RestoreWithLeanTweenWithSound () {
		// Invoked by name 0.5 s after OnEndShoot; skipped if the object was deactivated meanwhile.
		if (this.gameObject.activeSelf) {
			RestoreWithLeanTween (true);
		}
	}

	private void RestoreWithLeanTween (bool withSound) {
		if (turretRotationSound != null && withSound) {
			turretRotationSound.Play ();
		}
		// Turret returns over 2 seconds, then the sound stops and the barrel Z returns over 0.5
		// seconds.
		LeanTween.rotateLocal (turret, turretOrgRotation.eulerAngles, 2).setOnComplete (()=>{
			if (turretRotationSound != null) {
				turretRotationSound.Stop ();
			}
			LeanTween.rotateZ (barrelHolder, barrelHolderOrgRotation.eulerAngles.z, 0.5f);
		});
	}



	public override void OnMachineDeadMessage () {
		base.OnMachineDeadMessage ();
		if (turretRotationSound != null) {
			turretRotationSound.Stop ();
		}
	}

	public override void Update () {
		if (canShoot == false) {
			return;
		}

		// After the 2-second countdown, turretRotated stays true, so the restore runs on every
		// later frame and eases toward rest.
		if (idleMode && objectFacingZDirection == false) {
			if (turretRotated) {
				restoreTurretRoataionDelayTime -= Time.deltaTime;
				if (restoreTurretRoataionDelayTime <= 0) {
					RestoreTurretRotationManually ();
				}
			}
		} else {
			// Fires once aimed and not yet launched; otherwise manual mode keeps turning.
			if (fireIsReady && fireActuallyLaunched == false) {
				StartFire ();
			} else {
				if (objectFacingZDirection == false) {
					RotateManually ();
				}
			}
		}
	}

	private void RotateManually () {
		if (turretRotated == false) {
			Quaternion targetRotation = Quaternion.LookRotation (positionForWeaponTargetZeroY - turret.transform.position);
			// A fraction of 3 times deltaTime covers about 5% of the remaining angle per frame at
			// 60 fps, so the turn slows as it nears the target.
			Quaternion turnRotation = Quaternion.Slerp (turret.transform.rotation, targetRotation, 3 * Time.deltaTime);
			turret.transform.rotation = turnRotation;

			float diffRotationY = turret.transform.rotation.eulerAngles.y - targetRotation.eulerAngles.y;
			// Turret counts as aimed when its yaw is within 0.5 degrees of the target.
			if (Mathf.Abs (diffRotationY) < 0.5F) {
				turretRotated = true;
			}
		} else if (barrelRotated == false) {
			if (barrelHolder != null) {	
				Quaternion targetRotation = Quaternion.LookRotation (positionForWeaponTarget - barrelHolder.transform.position);
				Quaternion turnRotation = Quaternion.Slerp (barrelHolder.transform.rotation, targetRotation, 3 * Time.deltaTime);
				barrelHolder.transform.rotation = turnRotation;

				float diffRotationY = barrelHolder.transform.rotation.eulerAngles.y - targetRotation.eulerAngles.y;
				// Barrel uses a tighter 0.1-degree yaw tolerance.
				if (Mathf.Abs (diffRotationY) < 0.1F) {
					barrelRotated = true;
				}
			} else {
				// Without a barrel holder the barrel counts as aimed.
				barrelRotated = true;
			}
		} 

		// Runs once per aim: stops the rotation sound and allows firing.
		if (barrelRotated && fireIsReady == false) {
			if (turretRotationSound != null) {
				turretRotationSound.Stop ();
			}
			fireIsReady = true;
		}
	}

	private void RestoreTurretRotationManually () {
		fireIsReady = false;
		// Both parts ease toward yaw turretHolderRotation with zero pitch and roll.
		tempVec.Set (0, turretHolderRotation, 0);
		Quaternion targetRotation = Quaternion.Euler (tempVec);
		turret.transform.localRotation = Quaternion.Slerp (turret.transform.localRotation, targetRotation, Time.deltaTime * 3);
		if (barrelHolder != null) {
			barrelHolder.transform.localRotation = Quaternion.Slerp (barrelHolder.transform.localRotation, targetRotation, Time.deltaTime * 3);
		}
	}


	/// <summary>
	/// Receives the game-end message and puts the weapon back at rest.
	/// </summary>
	void OnGameEndMessage () {
		Set ();
	}

	/// <summary>
	/// Snaps instantly rather than animating; in Z mode the barrel takes barrelHolderRotation as
	/// its Z angle, otherwise it takes the turret's rest yaw.
	/// </summary>
	public override void Set () {
		base.Set ();
		fireIsReady = false;

		if (objectFacingZDirection) {
			turret.transform.localRotation = Quaternion.Euler (turret.transform.localRotation.eulerAngles.x, turretHolderRotation, turret.transform.localRotation.eulerAngles.z);
			if (barrelHolder != null) {
				barrelHolder.transform.localRotation = Quaternion.Euler (barrelHolder.transform.localRotation.eulerAngles.x, barrelHolder.transform.localRotation.eulerAngles.y, barrelHolderRotation);
			}
		} else {
			turret.transform.localRotation = Quaternion.Euler (turret.transform.localRotation.eulerAngles.x, turretHolderRotation, turret.transform.localRotation.eulerAngles.z);
			if (barrelHolder != null) {
				barrelHolder.transform.localRotation = Quaternion.Euler (barrelHolder.transform.localRotation.eulerAngles.x, turretHolderRotation, barrelHolder.transform.localRotation.eulerAngles.z);
			}
		}


		idleMode = true;
		turretRotated = false;
		barrelRotated = false;
	}


	public override void StopFire () {
		// Also drops a pending RestoreWithLeanTweenWithSound.
		CancelInvoke ();
		base.StopFire ();
	}

	public override void OnEndShoot () {
		// Z mode tweens back after 0.5 s; manual mode waits 2 seconds via Update's countdown.
		if (objectFacingZDirection) {
			Invoke ("RestoreWithLeanTweenWithSound", 0.5f);
		} else {
			idleMode = true;
			restoreTurretRoataionDelayTime = 2.0f;
		}

		base.OnEndShoot ();
	}

}
