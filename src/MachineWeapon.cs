/*
 * Drives a machine's attack cycle. StartShoot picks a shot count and, after a random idle delay,
 * marks fire as ready; Update then starts firing once. Each shot runs a loading progress through
 * attackProgress before machineFire fires at the player's RPG target position. After each shot the
 * count drops and the next shot loads, until it reaches zero and the end callback runs. Game end,
 * machine death and StopFire clear canShoot, which blocks new firing and drops a shot still
 * loading.
 */
using UnityEngine;
using System;

public class MachineWeapon : MonoBehaviour {
    [HideInInspector]
    public bool fireIsReady;
    [HideInInspector]
    public bool fireActuallyLaunched;
    /// <summary>
    /// Hidden from the Inspector, so other code must assign it before a shot loads.
    /// </summary>
    [HideInInspector]
    public MachineAttackProgress attackProgress;
    public MachineFire machineFire;
    public MachineFireReaction fireReaction;
    public int POWER = 80;
    public float IDLE_MODE_MIN_INTERVAL = 5f;
    public float IDLE_MODE_MAX_INTERVAL = 10f;
    public float SHOOTING_MIN_LOADING = 3f;
    public float SHOOTING_MAX_LOADING = 5f;
    public int SHOOTING_MIN_COUNT = 2;
    public int SHOOTING_MAX_COUNT = 3;

    protected Vector3 positionForWeaponTarget;
    protected Vector3 playerPositionForEnemyRPG;

    protected bool canShoot = true;
    protected int remainShootCount;

    private Action OnEndShootCallback;

    public virtual void Start() {
        Player player = FindObjectOfType<Player>();
        // Both target positions are read once, so later player movement does not change where this
        // weapon aims.
        this.positionForWeaponTarget = player.GetPositionForEmeny().position;
        this.playerPositionForEnemyRPG = player.GetPositionForEmenyRPG().position;
    }

    public virtual void Set() {
        this.fireIsReady = false;
        this.fireActuallyLaunched = false;

    }

    public void StartShoot(Action onEndCallback) {
        this.fireActuallyLaunched = false;
        this.canShoot = true;
        this.OnEndShootCallback = onEndCallback;
        // The int Range excludes its upper bound, hence the +1: with the defaults 2 and 3 the
        // count is 2 or 3.
        this.remainShootCount = UnityEngine.Random.Range(this.SHOOTING_MIN_COUNT, this.SHOOTING_MAX_COUNT + 1);
        // A zero or negative count ends the session at once without loading any shot.
        if (this.remainShootCount <= 0) {
            this.OnEndShootCallback();
            return;
        }
        
        // The float Range includes both ends, so by default the idle wait is between 5 and 10
        // seconds.
        float prepareTime = UnityEngine.Random.Range(this.IDLE_MODE_MIN_INTERVAL, this.IDLE_MODE_MAX_INTERVAL);
        // Invoke finds the method by name. CancelInvoke on death or in StopFire cancels this
        // pending call.
        Invoke("PrepareStartShoot", prepareTime);
    }

    public virtual void PrepareStartShoot() {
        this.fireIsReady = true;
    }

    public virtual void OnMachineDeadMessage() {
        CancelInvoke();
        this.canShoot = false;
    }

    void OnGameEndMessage() {
        this.canShoot = false;
    }

    void OnGameStartedMessage() {
        this.canShoot = true;
    }

    public virtual void Update() {
        if (!this.canShoot) {
            return;
        }
        // fireActuallyLaunched keeps this from restarting fire every frame; only Set and
        // StartShoot clear it.
        if (this.fireIsReady && !this.fireActuallyLaunched) {
            this.StartFire();
        }
    }

    protected void StartFire() {
        if (!this.fireActuallyLaunched) {
            this.fireActuallyLaunched = true;
            Fire();
        }
    }

    void Fire() {
        // Each shot gets a new loading time, 3 to 5 seconds by default, before DoFire runs.
        float attackPrepareTime = UnityEngine.Random.Range(this.SHOOTING_MIN_LOADING, this.SHOOTING_MAX_LOADING);
        this.attackProgress.StartProgress(machineFire.GetWeaponType(), attackPrepareTime, DoFire);

        machineFire.PlayLoadSound();
    }

    void DoFire() {
        // Checked again because game end or death can happen during loading. The shot is then
        // dropped and OnFired does not run, so the end callback is not called.
        if (this.canShoot) {
            machineFire.Fire(this.playerPositionForEnemyRPG, this.POWER, OnFired);
        }
    }

    void OnFired() {
        if (this.fireReaction != null) {
            this.fireReaction.FireReaction();
        }
        // For example, a count of 3 loads and fires three times; after the third shot it reaches 0
        // and the session ends.
        this.remainShootCount--;
        if (this.remainShootCount > 0) {
            Fire();
            return;
        }
        OnEndShoot();
    }

    /// <summary>
    /// Unlike the death message, this also resets the progress, stops machineFire and zeroes the
    /// count, and it does not call the end callback.
    /// </summary>
    public virtual void StopFire() {
        CancelInvoke();
        this.attackProgress.Reset();
        this.canShoot = false;
        machineFire.StopFire();
        this.remainShootCount = 0;
    }

    public virtual void OnEndShoot() {
        // Stops Update from firing again until a later StartShoot's delay sets it.
        this.fireIsReady = false;
        if (this.OnEndShootCallback != null) {
            this.OnEndShootCallback();
        }
    }
}
