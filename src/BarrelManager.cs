/*
 * On a game reset message, reactivates every assigned barrel so that exploded ones reappear.
 */
using UnityEngine;

public class BarrelManager : BaseBehavior {
	public Barrel[] barrels;

	public override void OnGameResetMessage() {
		ResetBarrels();
	}	

	private void ResetBarrels() {
		foreach (Barrel barrel in barrels) {
			barrel.Reactivate();
		}
	}
}
