/*
 * Machine with 4000 base health whose hits update the damage display from the remaining health
 * ratio and flash its renderer, without shaking.
 */
using UnityEngine;

public class Tank : MachineBehavior {

    public override void Awake() {
        base.Awake();
        this.BASE_HEALTH = 4000;
    }

    public override void HitEffect(Vector3 hitPosition, bool hitByRPG, float remainHealthRatio, bool hitWeakPoint) {
        machineDamage.DisplayDamage(remainHealthRatio);
        flashRenderer.Flash(1, true, hitWeakPoint);
    }
}
