using UnityEngine;

/// <summary>
/// Fires the weapon selected in WeaponSwitcher for Player, with the camera shake, field-of-view
/// pulse and crosshair pump of each shot, and goes back to the AK when a weapon runs out of
/// ammunition.
/// </summary>
public class PlayerShoot : MonoBehaviour {
    /// <summary>
    /// The one impact effect that every BulletHitImpact moves to its hit point.
    /// </summary>
    public ParticleSystem hitImpactParticle;

    private WeaponSwitcher weaponSwitcher;
    private CameraShake cameraShake;
    private CrosshairMovement crosshairMovement;
    private CameraController cameraController;

    /// <summary>
    /// The weapon firing automatically, or null; a second start while it is set does nothing.
    /// </summary>
    private Weapon autoShootingWeapon;
    private ShakeSize singleShootShakeSize;

    void Awake() {
        weaponSwitcher = FindObjectOfType<WeaponSwitcher>();
        cameraShake = FindObjectOfType<CameraShake>();
        crosshairMovement = FindObjectOfType<CrosshairMovement>();
        cameraController = FindObjectOfType<CameraController>();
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
        if (cameraController != null) {
            cameraController.Pump();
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
        if (cameraController != null) {
            cameraController.StartPumping();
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
        if (cameraController != null) {
            cameraController.StopPumping();
        }
    }

    /// <summary>
    /// Selects the AK, which never runs out.
    /// </summary>
    public void SetInitialWeapon() {
        ChangeWeapon(WeaponType.AK);
    }

    /// <summary>
    /// False when the weapon is out of ammunition; the current weapon then stays. Any auto fire
    /// stops either way. A chosen weapon gives the crosshair its colour, and its ammunition gauge
    /// when its ammunition is limited.
    /// </summary>
    public bool ChangeWeapon(WeaponType weaponType) {
        StopAutoShoot();
        bool changed = weaponSwitcher.ChangeWeapon(weaponType);
        if (changed && crosshairMovement != null) {
            Weapon weapon = weaponSwitcher.GetSelectedWeapon();
            crosshairMovement.SetColor(weapon.GetRepresentativeColor());
            crosshairMovement.ShowRemainBulletProgress(!weapon.HasUnlimitedBullets());
        }
        return changed;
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
