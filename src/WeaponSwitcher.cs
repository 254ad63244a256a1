/*
 * Owns the weapons array, indexed by WeaponType integer value, and tracks the selected weapon.
 * ChangeWeapon accepts a weapon only if it has unlimited bullets or WeaponManager reports ammo. It
 * then copies that count into the weapon, deactivates every other weapon and highlights the
 * matching button. If it refuses, it returns false and leaves the current weapon in hand.
 * LoadMoreBullet adds a batch to the manager's stored count and pushes the total to the button and
 * the weapon.
 */
using UnityEngine;
using UnityEngine.UI;

public class WeaponSwitcher : MonoBehaviour {
    public ControlGuidePanel controlGuidePanel;
    public Weapon[] weapons;
    

    WeaponButton[] weaponButtons;
    Weapon selectedWeapon;
    void Awake()
    {
        weaponButtons = FindObjectsOfType<WeaponButton>();

    }
    public bool ChangeWeapon(WeaponType weaponType)
    {
        // The array order must follow the enum. For example, an enum value of 2 selects
        // weapons[2].
        int changedWeaponIndex = (int)weaponType;

        int remainCount = WeaponManager.instance.GetRemainBulletCount(weaponType);
        int i = 0;

        bool changeable = false;
        foreach (var weapon in weapons)
        {
            if(i == changedWeaponIndex)
            {
                // The weapon is switched on first and switched off again below if it cannot be
                // chosen, unless it is the one already in hand.
                weapon.gameObject.SetActive(true);

                if (weapon.HasUnlimitedBullets() || remainCount > 0)
                {
                    selectedWeapon = weapon;
                    selectedWeapon.SetRemainBulletCount(remainCount);
                    selectedWeapon.OnSelected();
                    changeable = true;
                }
                else if (weapon != selectedWeapon)
                {
                    weapon.gameObject.SetActive(false);
                }
            }
            
            i++;
        }

        // On refusal the other weapons and the buttons are left as they were.
        if(changeable == false)
        {
            return false;
        }

        i = 0;
        foreach (var weapon in weapons)
        {
            if (i != changedWeaponIndex)
            {
                weapon.gameObject.SetActive(false);
            }
            i++;
        }

        foreach (var weaponButton in weaponButtons)
        {
            if (weaponButton.weaponType == weaponType)
            {
                weaponButton.SetSelected(true);
            }
            else
            {
                weaponButton.SetSelected(false);
            }
        }
        return true;
    }

    public Weapon GetSelectedWeapon()
    {
        return selectedWeapon;
    }

    public void HideWeapon()
    {
        foreach (Transform child in gameObject.transform)
        {
            // Only children tagged "Weapon" are hidden, and selectedWeapon keeps its value.
            if (child.tag == "Weapon")
            {
                child.gameObject.SetActive(false);
            }
        }
    }

    /// <summary>
    /// This activates one weapon without hiding the others or changing selectedWeapon.
    /// </summary>
    public void ShowWeapon(WeaponType weaponType)
    {
        int changedWeaponIndex = (int)weaponType;
        int i = 0;
        foreach (var weapon in weapons)
        {
            if (i == changedWeaponIndex)
            {
                weapon.gameObject.SetActive(true);
            }
            i++;
        }
    }

    public Weapon GetWeapon(WeaponType weaponType)
    {
        int changedWeaponIndex = (int)weaponType;
        int i = 0;
        foreach (var weapon in weapons)
        {
            if (i == changedWeaponIndex)
            {
                return weapon;
            }
            i++;
        }
        // Returns null when the enum value is not less than the array length.
        return null;
    }

    public void LoadMoreBullet(WeaponType weaponType, int loadedBulletCount)
    {
        // Example: a stored 12 plus a load of 20 gives 32. The button caps this to its
        // MAX_LOAD_COUNT and stores the capped value, but the weapon receives the full 32.
        int totalCount = WeaponManager.instance.GetRemainBulletCount(weaponType) + loadedBulletCount;

        foreach (var weaponButton in weaponButtons)
        {
            if (weaponButton.weaponType == weaponType)
            {
                weaponButton.UpdateRemainBulletsProgress(totalCount);
                break;
            }
        }

        Weapon weapon = GetWeapon(weaponType);
        weapon.SetRemainBulletCount(totalCount);

    }
}
