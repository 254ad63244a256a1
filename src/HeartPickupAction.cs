/*
 * Calls RecoverDamage on the first PlayerHealth found in the scene when the pickup is hit.
 */
using UnityEngine;

public class HeartPickupAction : PickupAction
{
    PlayerHealth playerHealth;

    void Awake()
    {
        playerHealth = FindObjectOfType<PlayerHealth>();
    }

    public override bool OnPickupHit()
    {
        playerHealth.RecoverDamage();

        return true;
    }
}
