/*
 * Configures the weapon with power 10, single shots, unlimited bullets and zero shot time, and
 * reports a small screen shake.
 */
using UnityEngine;

public class AK : Weapon {

    public override void Awake() {
        base.Awake();
        POWER = 10;
        weaponType = WeaponType.AK;
        canAutoShoot = false;
        unLimitedBullets = true;
        oneShotTime = 0f;
        FindThisWeaponButton();
    }

    public override ShakeSize GetShakeSize() {
        return ShakeSize.SMALL;
    }
}
