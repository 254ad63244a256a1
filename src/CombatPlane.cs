/*
 * Machine with 2000 base health. On the enter-shooting-area message it starts a shooting session
 * and plays the fly sound once. On each hit it shakes for RPG hits, updates the damage display
 * from the remaining health ratio, and flashes and shows an impact when those components are set.
 */
using UnityEngine;

public class CombatPlane : MachineBehavior {
    public AudioSource flySound;

    private MachineShake machineShake;

    public override void Awake() {
        base.Awake();
        // Set after base.Awake, so it replaces the base value; subclasses assign their own value
        // again after calling this.
        this.BASE_HEALTH = 2000;
        this.machineShoot = GetComponent<MachineShoot>();
        this.machineShake = GetComponent<MachineShake>();
    }

    protected void OnEnterShootingAreaMessage() {
        this.machineShoot.StartShootingSession();

        if (this.flySound != null) {
            this.flySound.PlayOneShot(this.flySound.clip);
        }
    }

    public override void HitEffect(Vector3 hitPosition, bool hitByRPG, float remainHealthRatio, bool hitWeakPoint) {
        if (hitByRPG) {
            this.machineShake.StartShakeWithLimitUpMovement();
        }

        machineDamage.DisplayDamage(remainHealthRatio);
        if (this.flashRenderer != null) {
            flashRenderer.Flash(1, true, hitWeakPoint);
        }
        if (this.bulletHitImpact != null) {
            bulletHitImpact.GotHit(0, hitPosition, hitByRPG);
        }
    }
}
