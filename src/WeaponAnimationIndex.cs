/// <summary>
/// Value of the soldier Animator's WeaponType_int parameter for each weapon.
/// </summary>
public enum WeaponAnimationIndex {
    AK, Minigun, RPG, Grenade
}
