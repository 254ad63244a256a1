/*
 * Enemy weapon set up as the AK type with power 10.
 */
using UnityEngine;

public class EnemyAK : EnemyWeapon
{
    public override void Awake()
    {
        base.Awake();
        POWER = 10;
        weaponType = WeaponType.AK;
    }
}
