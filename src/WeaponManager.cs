/*
 * Scene singleton that keeps remaining ammo per weapon type in a dictionary keyed by the enum's
 * integer value. Messages for game start, possible end and end all call ResetBullets. ResetBullets
 * zeroes every weapon except the AK on the Weapon, in the map and on its button, then has
 * PlayerShoot choose the initial weapon again. Weapons and buttons only write counts here, and
 * WeaponSwitcher reads them here when switching.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class WeaponManager : BaseBehavior {
    WeaponButton[] weaponButtons;
    WeaponSwitcher weaponSwitcher;
    Dictionary<int, int> remainWeaponCountMap;
    public static WeaponManager instance;
    PlayerShoot playerShoot;

    void Awake()
    {
        // The first instance wins. Destroy is deferred to the end of the frame, so a duplicate
        // still runs the rest of Awake.
        if (instance == null)
            instance = this;

        else if (instance != this)
            Destroy(gameObject);

        weaponButtons = FindObjectsOfType<WeaponButton>();
        weaponSwitcher = FindObjectOfType<WeaponSwitcher>();
        playerShoot = FindObjectOfType<PlayerShoot>();
        remainWeaponCountMap = new Dictionary<int, int>();
    }

    

    public override void OnGameEndMessage()
    {
        ResetBullets();
    }

    public override void OnGameMayEndMessage()
    {
        ResetBullets();
    }

    public override void OnGameStartedMessage()
    {
        ResetBullets();
    }

    /// <summary>
    /// Example: this stores 1000, but the button caps it to its MAX_LOAD_COUNT and writes the
    /// capped value back, replacing the 1000 in the map. The Weapon itself keeps 1000.
    /// </summary>
    void TestLoadBullet()
    {
        foreach (var weaponButton in weaponButtons)
        {
            if(weaponButton.weaponType == WeaponType.AK)
            {
                continue;
            }

            Weapon weapon = weaponSwitcher.GetWeapon(weaponButton.weaponType);
            weapon.SetRemainBulletCount(1000);
            SetRemainBulletCount(weaponButton.weaponType, 1000);
            weaponButton.UpdateRemainBulletsProgress(1000);
        }
        playerShoot.SetInitialWeapon();
    }

    void ResetBullets()
    {
        foreach (var weaponButton in weaponButtons)
        {
            // The AK is skipped, so its count is never reset here.
            if (weaponButton.weaponType == WeaponType.AK)
            {
                continue;
            }

            Weapon weapon = weaponSwitcher.GetWeapon(weaponButton.weaponType);
            weapon.SetRemainBulletCount(0);
            SetRemainBulletCount(weaponButton.weaponType, 0);
            weaponButton.UpdateRemainBulletsProgress(0);
        }
        playerShoot.SetInitialWeapon();
    }

    public void SetRemainBulletCount(WeaponType weaponType, int count)
    {
        int weaponIndex = (int)weaponType;

        if (!remainWeaponCountMap.ContainsKey(weaponIndex))
        {
            remainWeaponCountMap.Add(weaponIndex, count);
        }
        else
        {
            remainWeaponCountMap[weaponIndex] = count;
        }
    }

    public int GetRemainBulletCount(WeaponType weaponType)
    {
        int weaponIndex = (int)weaponType;
        // An unknown type is inserted as 0, so reads never throw and always leave an entry behind.
        if (!remainWeaponCountMap.ContainsKey(weaponIndex))
        {
            remainWeaponCountMap.Add(weaponIndex, 0);
        }
        return remainWeaponCountMap[weaponIndex];
    }
}
