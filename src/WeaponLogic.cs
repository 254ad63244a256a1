/*
 * Static cost and reward table for ammo loads. Minigun and RPG loads each cost three star points
 * and give 20 and 5 rounds. Any other type costs 0 and gives 0.
 */
using UnityEngine;


public class WeaponLogic
{
    /// <summary>
    /// These are public and not readonly, so other code can change the costs at run time.
    /// </summary>
    public static int STAR_COUNT_FOR_MINIGUN_LOAD = 3;
    public static int STAR_COUNT_FOR_RPG_LOAD = 3;

    static int MINIGUN_LOAD_COUNT = 20;
    static int RPG_LOAD_COUNT = 5;

    public static int GetStarCountForLoad(WeaponType weaponType)
    {
        if (weaponType == WeaponType.Minigun)
        {
            return STAR_COUNT_FOR_MINIGUN_LOAD;
        }
        else if (weaponType == WeaponType.RPG)
        {
            return STAR_COUNT_FOR_RPG_LOAD;
        }
        return 0;
    }

    public static int GetWeaponLoadBulletCount(WeaponType weaponType)
    {
        if (weaponType == WeaponType.Minigun)
        {
            return MINIGUN_LOAD_COUNT;
        }
        else if (weaponType == WeaponType.RPG)
        {
            return RPG_LOAD_COUNT;
        }
        return 0;
    }
}
