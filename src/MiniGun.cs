/*
 * Automatic weapon with power 20. StartAutoShoot stores the bullet-consumption callback and starts
 * a loop in Update that calls Shoot every 0.15 s, passing that callback, until StopAutoShoot runs.
 * The tracer particle and the auto-shot audio play for the same span.
 */
using UnityEngine;

public class MiniGun : Weapon {

    public ParticleSystem autoBulletTracer;


    private float TIME_BETWEEN_AUTO_SHOT = 0.15f;
    private bool autoShootStarted;
    /// <summary>
    /// Seconds since the last automatic shot. It is reset to 0 at start, so the first shot comes
    /// 0.15 s after StartAutoShoot rather than at once.
    /// </summary>
    private float autoShotTimer;
    private OnConsumeAllBullets onConsumeAllBulletsCallback;

    public override void Awake() {
        base.Awake();
        POWER = 20;
        weaponType = WeaponType.Minigun;
        canAutoShoot = true;
        oneShotTime = 0f;
        FindThisWeaponButton();
    }

    public override void Update() {
        base.Update();
        if (autoShootStarted) {
            autoShotTimer += Time.deltaTime;
            if (autoShotTimer >= TIME_BETWEEN_AUTO_SHOT) {
                if (Time.timeScale > 0) {
                    // Resetting to 0 instead of subtracting drops any overshoot. At 60 fps (about
                    // 0.0167 s per frame), shots fire every ninth or tenth frame, so the spacing
                    // never falls below 0.15 s.
                    autoShotTimer = 0;
                    Shoot(false, onConsumeAllBulletsCallback);
                }
            }
        }
    }

    public override Color GetRepresentativeColor() {
        return Color.yellow;
    }

    public override void StartAutoShoot(OnConsumeAllBullets onConsumeCallback) {
        onConsumeAllBulletsCallback = onConsumeCallback;
        autoShootStarted = true;
        autoShotTimer = 0;
        autoBulletTracer.Stop();
        autoBulletTracer.Play();
        if (autoShotAudioSource != null) {
            autoShotAudioSource.Play();
        }
    }

    public override void StopAutoShoot() {
        autoBulletTracer.Stop();
        autoShootStarted = false;
        if (autoShotAudioSource != null) {
            autoShotAudioSource.Stop();
        }
    }

    public override ShakeSize GetShakeSize() {
        return ShakeSize.MEDIUM;
    }

}
