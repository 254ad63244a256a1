/*
 * Forwards a head hit to the parent EnemyHealth at double damage, so a hit of 10 becomes 20.
 */
using UnityEngine;

public class EnemySoldierHead : HitBehavior
{
    private int damageWeight = 2;

    public override void GotHit(int damage, Vector3 hitPosition, bool hitByRPG)
    {
        EnemyHealth enemyHealth = gameObject.GetComponentInParent<EnemyHealth>();
        enemyHealth.GotHit(damage * damageWeight, hitPosition, hitByRPG);
    }
}
