/*
 * Wraps the soldier's current EnemyWeapon, chosen through EnemyWeaponSwitcher by weapon type, and
 * runs one round of attacks at a time. StartShoot picks a random attack count within the set range
 * and passes it to the weapon. When the weapon finishes, the caller's stored callback is invoked.
 */
using UnityEngine;

public class EnemySoldierShoot : MonoBehaviour
{
    EnemyWeaponSwitcher weaponSwitcher;

    WeaponType weaponType = WeaponType.Minigun;
    EnemyWeapon currentWeapon;

    System.Action onFinishShootCallback;

    public int min_attack_count = 1;
    public int max_attack_count = 3;
    
    void Awake()
    {
        weaponSwitcher = GetComponent<EnemyWeaponSwitcher>();
    }

    public void SetAttackCount(int min, int max)
    {
        min_attack_count = min;
        max_attack_count = max;
    }

    public void SetWeaponType(WeaponType weaponType)
    {
        this.weaponType = weaponType;
        // Selects the weapon at once, so later calls such as SetRpgFlyingSpeed act on the weapon
        // of the new type.
        currentWeapon = weaponSwitcher.SelectWeapon(weaponType);
    }

    public void SetRpgFlyingSpeed(float speed)
    {
        currentWeapon.SetRpgFlyingSpeed(speed);
    }

    public WeaponType GetWeaponType()
    {
        return weaponType;
    }

    void Start()
    {
        currentWeapon = weaponSwitcher.SelectWeapon(weaponType);
    }

    public void StartShoot(System.Action onFinishShootCallback)
    {
        this.onFinishShootCallback = onFinishShootCallback;

        // The integer Random.Range excludes its maximum, hence the + 1: min 1 and max 3 give 1, 2
        // or 3 attacks.
        int attackNumber = Random.Range(min_attack_count, max_attack_count + 1);

        currentWeapon.StartShoot(attackNumber, OnFinishShoot);
    }

    public void StopShoot()
    {
        currentWeapon.StopShoot();
    }

    public void HideWeapon()
    {
        currentWeapon.StopShoot();
        currentWeapon.HideWeapon();
    }

    public void ShowWeapon()
    {
        currentWeapon.ShowWeapon();
    }

    public void OnFinishShoot()
    {
        // No callback once the soldier's object is inactive, or if none was given.
        if (gameObject.activeSelf && onFinishShootCallback != null)
        {
            onFinishShootCallback();
        }
    }

    public void FlashWeapon(int count, bool hit)
    {
        if (currentWeapon != null)
        {
            currentWeapon.Flash(count, hit);
        }
    }

    public void Pause()
    {
        if (currentWeapon != null)
        {
            currentWeapon.Pause();
        }
    }

    public void Resume()
    {
        if (currentWeapon != null)
        {
            currentWeapon.Resume();
        }
    }
}
