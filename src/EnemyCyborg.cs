/*
 * Soldier variant that stays on screen after shooting; its appearance and minigun are set before
 * base.Start runs.
 */
using UnityEngine;

public class EnemyCyborg : EnemySoldier {
    public override void Awake() {
        base.Awake();
        keepOnScreenAfterShoot = true;
    }

    // Use this for initialization
    public override void Start() {
        currentAppearance = normalAppearance;
        enemyShoot.SetWeaponType(WeaponType.Minigun);
        base.Start();
    }
}
