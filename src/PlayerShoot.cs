using UnityEngine;

/// <summary>
/// Fires the weapon selected in WeaponSwitcher for Player, with the camera shake and crosshair pump
/// of each shot, and goes back to the AK when a weapon runs out of ammunition.
/// </summary>
public class PlayerShoot : MonoBehaviour {
    /// <summary>
    /// The one impact effect that every BulletHitImpact moves to its hit point.
    /// </summary>
    public ParticleSystem hitImpactParticle;

    private WeaponSwitcher weaponSwitcher;
    private CameraShake cameraShake;
    private CrosshairMovement crosshairMovement;

    /// <summary>
    /// The weapon firing automatically, or null; a second start while it is set does nothing.
    /// </summary>
    private Weapon autoShootingWeapon;
    private ShakeSize singleShootShakeSize;

    void Awake() {
        weaponSwitcher = FindObjectOfType<WeaponSwitcher>();
        cameraShake = FindObjectOfType<CameraShake>();
        crosshairMovement = FindObjectOfType<CrosshairMovement>();
    }

    public ParticleSystem GetHitImpactParticle() {
        return hitImpactParticle;
    }

    public void SingleShoot() {
        Weapon weapon = weaponSwitcher.GetSelectedWeapon();
        // A reloading weapon (the RPG) ignores the tap, with no shake or pump.
        if (weapon == null || !weapon.CanShootNow()) {
            return;
        }
        weapon.Shoot(true, () => OnAllBulletsConsumed(weapon));

        if (crosshairMovement != null) {
            crosshairMovement.SizePumpAnimateOnce();
        }
        // The shake comes when the shot actually leaves: the RPG launches 0.3 s after the tap.
        singleShootShakeSize = weapon.GetShakeSize();
        float delay = weapon.GetSingleShootDelay();
        if (delay > 0) {
            Invoke("ShakeForSingleShoot", delay);
        } else {
            ShakeForSingleShoot();
        }
    }

    void ShakeForSingleShoot() {
        if (cameraShake != null) {
            cameraShake.StartShake(singleShootShakeSize);
        }
    }

    /// <summary>
    /// Called every frame of a hold: starts auto fire once, and only for a weapon that can auto
    /// shoot and has ammunition.
    /// </summary>
    public void StartAutoShootIfNeed() {
        if (autoShootingWeapon != null) {
            return;
        }
        Weapon weapon = weaponSwitcher.GetSelectedWeapon();
        if (weapon == null || !weapon.CanAutoShoot()) {
            return;
        }
        autoShootingWeapon = weapon;
        weapon.StartAutoShoot(() => OnAllBulletsConsumed(weapon));

        if (cameraShake != null) {
            cameraShake.StartContinuousShake(weapon.GetShakeSize());
        }
        if (crosshairMovement != null) {
            crosshairMovement.StartSizePumpAnimation();
        }
    }

    public void StopAutoShoot() {
        if (autoShootingWeapon == null) {
            return;
        }
        autoShootingWeapon.StopAutoShoot();
        autoShootingWeapon = null;

        if (cameraShake != null) {
            cameraShake.StopShake();
        }
        if (crosshairMovement != null) {
            crosshairMovement.StopSizePumpAnimation();
        }
    }

    /// <summary>
    /// Selects the AK, which never runs out.
    /// </summary>
    public void SetInitialWeapon() {
        StopAutoShoot();
        weaponSwitcher.ChangeWeapon(WeaponType.AK);
    }

    public void SaveEachWeaponRemainCount() {
        foreach (Weapon weapon in weaponSwitcher.weapons) {
            weapon.SaveBulletCount();
        }
    }

    void OnAllBulletsConsumed(Weapon emptyWeapon) {
        // The RPG reports its last rocket 0.2 s after launch; by then the player may have chosen
        // another weapon, which is kept.
        if (emptyWeapon != weaponSwitcher.GetSelectedWeapon()) {
            return;
        }
        SetInitialWeapon();
    }
}
