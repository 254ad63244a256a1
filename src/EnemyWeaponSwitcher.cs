/*
 * Activates the enemy weapon whose array index equals the WeaponType value and deactivates the
 * others.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class EnemyWeaponSwitcher : MonoBehaviour {

	public EnemyWeapon[] weapons;

	public EnemyWeapon SelectWeapon(WeaponType weaponType) {
		
		// A single weapon is returned without any activation change; an index outside the array
		// deactivates all and returns null.
		if (weapons.Length == 1) {
			return weapons [0];
		}

		int index = (int)weaponType;
		EnemyWeapon selectedWeapon = null;

		int count = 0;
		foreach (EnemyWeapon weapon in weapons) {
			if (count == index) {
				weapon.gameObject.SetActive (true);
				selectedWeapon = weapon.gameObject.GetComponent<EnemyWeapon> ();
			} else {
				weapon.gameObject.SetActive (false);
			}
			count++;
		}

		return selectedWeapon;
	}
}
