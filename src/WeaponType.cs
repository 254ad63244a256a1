/// <summary>
/// The int value indexes WeaponSwitcher.weapons and EnemyWeaponSwitcher.weapons and keys
/// WeaponManager, so the order must stay as it is.
/// </summary>
public enum WeaponType {
    AK, Minigun, RPG, Grenade
}
