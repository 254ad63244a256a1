/*
 * Enemy rocket launcher that fires a set number of rockets at randomized intervals toward a point
 * jittered around the player's RPG target position. StartShoot arms the count, Update counts down
 * the reload timer and launches ActualShoot, and after the last rocket the stored callback runs
 * once. Pausing blocks new shots but not the night-mode gun light timer.
 */
using System;
using System.Collections;
using UnityEngine;

public class EnemyRPG : EnemyWeapon {

	private float RELOAD_MIN_TIME = 1.0f;
	private float RELOAD_MAX_TIME = 2.0f;
	private float RPG_LIGHT_PERIOD = 0.3f;
	private WaitForSeconds rpgDelay = new WaitForSeconds (0.5f);
	private float reloadRemainTime;

	private RocketFire rocketFire;
	private int shootCount;

	private Transform playerPositionForEnemyRPG;
	private float rpgFlyingSpeed;
	private float rpgLightTimer;
	private bool isNightMode;

	public override void Awake () {
		base.Awake ();

		POWER = 50;
		weaponType = WeaponType.RPG;

		rocketFire = GetComponentInChildren<RocketFire> ();
	}

	public override void Start() {
		base.Start ();

		playerPositionForEnemyRPG = player.GetPositionForEmenyRPG ();

		isNightMode = GameController.instance.isNightMode;
	}
	void Update() {
		// The light timer runs before the pause check, so the flash still switches off while
		// paused.
		if (isNightMode && gunLight.enabled) {
			rpgLightTimer -= Time.deltaTime;
			if (rpgLightTimer <= 0) {
				gunLight.enabled = false;
			}
		}

		if (paused) {
			return;
		}

		if (shootCount > 0) {
			
			reloadRemainTime -= Time.deltaTime;
			if (reloadRemainTime <= 0) {
				SetNextRandomReloadTime ();

				if (rocketFire != null) {
					StartCoroutine (ActualShoot ());
				}
			}
		}
	}

	private void SetNextRandomReloadTime() {
		reloadRemainTime = UnityEngine.Random.Range(RELOAD_MIN_TIME, RELOAD_MAX_TIME);
	}

	public override void SetRpgFlyingSpeed(float speed) {
		rpgFlyingSpeed = speed;
	}

	/// <summary>
	/// Zeroing the reload timer makes the first rocket fire on the next unpaused Update; each later
	/// one waits 1–2 s, so a count of 3 spans roughly 2–4 s.
	/// </summary>
	public override void StartShoot(int shootCount, Action callBack) {
		base.StartShoot (shootCount, callBack);

		this.shootCount = shootCount;
		this.reloadRemainTime = 0;
	}

	IEnumerator ActualShoot() {
		anim.SetTrigger ("Shoot_t");
		oneShotAudioSource.PlayOneShot (oneShotAudioSource.clip);

		rocketFire.gameObject.SetActive (false);
		rocketFire.Fire (rocketFire.gameObject.transform, Util.GetXRandomPosition (playerPositionForEnemyRPG.position, 1), true, POWER,  rpgFlyingSpeed);

		muzzleFlash.Stop ();
		muzzleFlash.Play ();

		if (isNightMode) {
			gunLight.enabled = true;
			rpgLightTimer = RPG_LIGHT_PERIOD;
		}

		// After the last rocket the callback fires at once; otherwise the rocket object is
		// re-enabled after the 0.5 s delay.
		shootCount--;

		if (shootCount == 0) {
			OnShootFinished ();
		} else {
			yield return rpgDelay;
			rpgLightTimer = 0;
			rocketFire.gameObject.SetActive (true);
		}
	}

	public override void StopShoot() {
		shootCount = 0;
	}

	/// <summary>
	/// Clearing the field before invoking means a callback that starts a new round keeps its new
	/// callback, and a later call from Resume does nothing.
	/// </summary>
	protected override void OnShootFinished() {
		if (onStopShootCallback != null) {
			Action callBack = onStopShootCallback;
			this.onStopShootCallback = null;
			callBack ();
		}
	}

	public override void Pause() {
		this.paused = true;
	}

	public override void Resume() {
		this.paused = false;

		if (shootCount <= 0) {
			OnShootFinished ();
		}
	}
}
