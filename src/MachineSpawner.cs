/*
 * Spawns machines from a reusable object pool at a fixed or random position, gives each the
 * observer and waypoint data, and can hibernate live machines and later rebuild them. StartSpawn
 * schedules SpawnNextMachine after the initial delay, and that spawns one machine either at once
 * or after a random delay. Nothing spawns while the game controller reports the game is not
 * running. OnGameMayEnd snapshots every active machine that is still alive and deactivates all
 * active ones. RespawnSavedMachines sends those snapshots back through the same spawn path, so the
 * pool list and the snapshot list are the state these steps share.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class MachineSpawner : MonoBehaviour {
	public GameObject spawnPrefab;
	public Transform spawnInfo;

	/// <summary>
	/// If either bound on an axis is zero, the spawnInfo coordinate is kept on that axis.
	/// </summary>
	public int minSpawnPositionX = 0;
	public int maxSpawnPositionX = 0;
	public int minSpawnPositionZ = 0;
	public int maxSpawnPositionZ = 0;

	public float INITIAL_SPAWN_DELAY = 0;
	/// <summary>
	/// When both delays are zero or below, SpawnNextMachine spawns at once; otherwise it waits a
	/// random time between them.
	/// </summary>
	public float SPAWN_MIN_DELAY;
	public float SPAWN_MAX_DELAY;

	public EnemyWayPointHolder wayPointHolder;
	public MachineWayPointHolder[] wayPointHolderList;

	protected MachineObserver machineObserver;
	/// <summary>
	/// Every machine this spawner created; inactive entries are reused before any new
	/// instantiation.
	/// </summary>
	protected List<GameObject> machineObjectPool = new List<GameObject>();

	/// <summary>
	/// Filled by OnGameMayEnd, consumed and cleared by RespawnSavedMachines.
	/// </summary>
	protected List<RestoreMachineInfo> shouldRestoreMachineInfos = new List<RestoreMachineInfo>();


	public void SetMachineObserver (MachineObserver observer) {
		machineObserver = observer;
	}

	public void StartSpawn () {
		// Invoke calls the method by its name string, so renaming SpawnNextMachine silently breaks
		// this.
		Invoke ("SpawnNextMachine", INITIAL_SPAWN_DELAY);
	}

	public void SpawnNextMachine () {
		if( SPAWN_MIN_DELAY <= 0 && SPAWN_MAX_DELAY <= 0 ) {
			SpawnNow ();
		} else {
			// The float Range includes both ends: with 1 and 3 the spawn waits between 1 and 3
			// seconds.
			float nextTime = UnityEngine.Random.Range (SPAWN_MIN_DELAY, SPAWN_MAX_DELAY);
			Invoke ("SpawnNow", nextTime);
		}
	}

	/// <summary>
	/// Invoked by name from SpawnNextMachine; it spawns a fresh machine with no restore info.
	/// </summary>
	protected virtual void SpawnNow () {
		SpawnNow (null);
	}

	/// <summary>
	/// A null restoreInfo means a new machine at the spawn point; otherwise the saved position is
	/// used and the info reaches the machine's Set.
	/// </summary>
	private void SpawnNow (RestoreMachineInfo restoreInfo) {
		if (GameController.instance.isInGame () == false) {
			return;
		}

		Vector3 spawnPosition;
		if (restoreInfo == null) {
			spawnPosition = spawnInfo.transform.position;
			if (minSpawnPositionX != 0 && maxSpawnPositionX != 0) {
				// The int Range excludes its max: with -5 and 5 the x is one of -5 through 4.
				spawnPosition.x = UnityEngine.Random.Range (minSpawnPositionX, maxSpawnPositionX);
			}
			if (minSpawnPositionZ != 0 && maxSpawnPositionZ != 0) {
				spawnPosition.z = UnityEngine.Random.Range (minSpawnPositionZ, maxSpawnPositionZ);
			}
		} else {
			spawnPosition = restoreInfo.restorePosition;
		}

		// Rotation always comes from spawnInfo, even on restore; the saved rotation travels only
		// inside restoreInfo.
		GameObject spawnMachine = GetMachineObjectFromPool (spawnPosition, spawnInfo.transform.rotation);

		MachineBehavior machineBehavior = spawnMachine.GetComponent<MachineBehavior> ();
		// The behaviour may sit on the root or on a child object.
		if (machineBehavior == null) {
			machineBehavior = spawnMachine.GetComponentInChildren<MachineBehavior> ();
		}
		if (machineObserver != null) {
			machineBehavior.SetMachineObserver (machineObserver);
		}

		MachineShootingSectionMovement shootMovement = spawnMachine.GetComponent<MachineShootingSectionMovement> ();
		if (shootMovement != null) {
			shootMovement.wayPointHolderList = wayPointHolderList;
		}

		SetWayPointIfneed (spawnMachine);

		// Called after the observer, waypoint list and move path are assigned, with null for a new
		// machine or the saved info for a restored one.
		machineBehavior.Set (restoreInfo);
	}

	/// <summary>
	/// Returns the first inactive pooled object, repositioned; only when none is free is the prefab
	/// instantiated and added, so the pool only grows.
	/// </summary>
	protected virtual GameObject GetMachineObjectFromPool (Vector3 position, Quaternion rotation) {
		GameObject spawnMachine = null;
		for (int i = 0; i < machineObjectPool.Count; i++) {
			// Inactive objects are free for reuse, and a reused object is put at the spawn position
			// and rotation as a new one is.
			if (machineObjectPool [i].activeSelf == false) {
				spawnMachine = machineObjectPool [i];
				spawnMachine.SetActive (true);
				spawnMachine.transform.position = position;
				spawnMachine.transform.rotation = rotation;
				return spawnMachine;
			}
		}
		Debug.Log ("77777 ____________ Instantiate Machine ");
		spawnMachine = Instantiate (spawnPrefab, position, rotation);
		machineObjectPool.Add (spawnMachine);
		return spawnMachine;
	}


	/// <summary>
	/// Only machines with EnemySoldierMovement on the root get the shared path.
	/// </summary>
	protected void SetWayPointIfneed (GameObject machineObject) {
		EnemySoldierMovement soldierMovement = machineObject.GetComponent<EnemySoldierMovement> ();
		if (soldierMovement != null) {
			soldierMovement.SetMovePath (wayPointHolder);
		}
	}

	public virtual void OnGameEnd () {
		// Drops any pending SpawnNextMachine or SpawnNow scheduled on this component.
		CancelInvoke ();
	}

	public virtual void OnGameMayEnd () {
		// Old snapshots are discarded so only machines from this call get restored.
		shouldRestoreMachineInfos.Clear ();

		foreach (GameObject machineObject in machineObjectPool) {
			if (machineObject.activeSelf == false) {
				continue;
			}

			MachineBehavior machineBehavior = machineObject.GetComponent<MachineBehavior> ();
			if (machineBehavior == null) {
				machineBehavior = machineObject.GetComponentInChildren<MachineBehavior> ();
			}
			machineBehavior.Hibernate ();

			MachineHealth machineHealth = machineObject.GetComponentInChildren<MachineHealth> ();
			// Machines without health, or already at zero or below, are deactivated with no
			// snapshot and so never come back.
			if (machineHealth == null || machineHealth.GetCurrentHealth () <= 0) {
				machineObject.SetActive (false);
				continue;
			}

			// Stores world position, local rotation as Euler angles, and current health.
			RestoreMachineInfo restoreInfo = new RestoreMachineInfo (machineObject.transform.position, machineObject.transform.localRotation.eulerAngles, machineHealth.GetCurrentHealth ());

			// Looked up on the object holding MachineBehavior, which may be a child of the pooled
			// root.
			MachinePatrolMovement machineMovement = machineBehavior.gameObject.GetComponent<MachinePatrolMovement> ();
			if (machineMovement != null) {
				restoreInfo.SetWayPointIndex (machineMovement.GetCurrentWaypointIndex ());
				restoreInfo.restoreWayPoints = machineMovement.GetCurrentWaypoints ();
			}
			shouldRestoreMachineInfos.Add (restoreInfo);

			machineObject.SetActive (false);
		}
	}

	public virtual bool RespawnSavedMachines () {
		// False tells the caller nothing was saved; SpawnNow still skips each entry if the game is
		// not running, yet the list is cleared anyway.
		if (shouldRestoreMachineInfos.Count <= 0) {
			return false;
		}

		foreach (RestoreMachineInfo info in shouldRestoreMachineInfos) {
			SpawnNow (info);
		}
		shouldRestoreMachineInfos.Clear ();
		return true;
	}
}
