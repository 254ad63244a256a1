/*
 * Combat plane with far higher base health whose hits show no shake, flash or damage display.
 */
using UnityEngine;

public class AirAttackPlane : CombatPlane {

    public override void Awake() {
        base.Awake();
        this.BASE_HEALTH = 1000000;
    }

    public override void HitEffect(Vector3 hitPosition, bool hitByRPG, float remainHealthRatio, bool hitWeakPoint) {

    }
}
