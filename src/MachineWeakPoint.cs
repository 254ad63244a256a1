/*
 * Forwards hits on this weak point to the parent MachineHealth with multiplied damage.
 */
using UnityEngine;

public class MachineWeakPoint : HitBehavior {
	public GameObject machineHealthAttachedObject;

	/// <summary>
	/// Damage multiplier: a hit for 15 reaches the health as 30.
	/// </summary>
	private int damageWeight = 2;

	public override void GotHit (int damage, Vector3 hitPosition, bool hitByRPG) {
		MachineHealth machine = gameObject.GetComponentInParent<MachineHealth> ();
		machine.GotHitWeakPoint (damage * damageWeight, hitPosition, hitByRPG);
	}

	public override GameObject GetAttahcedGameObject () {
		return machineHealthAttachedObject;
	}
}
