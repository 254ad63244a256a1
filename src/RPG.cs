/*
 * Rocket launcher with power 200. Shoot starts a 1.5 s reload and waits 0.3 s. It then hides the
 * loaded-rocket model, fires a rocket from that model's transform toward the aimed point, and
 * consumes a bullet. Update counts the reload down and shows the model again once the reload ends,
 * if bullets remain.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class RPG : Weapon {

    /// <summary>
    /// Stays 0 until a positive speed is set. At 0, RocketFire leaves each rocket at its own speed.
    /// </summary>
    private float rpgFlyingSpeed;

    private RocketFire rocketFire;

    private float RELOAD_TIME = 1.5f;

    private float SHOOT_DELAY = 0.3f;

    public override void Awake() {
        base.Awake();
        POWER = 200;
        weaponType = WeaponType.RPG;
        canAutoShoot = false;
        oneShotTime = 0.2f;
        rocketFire = GetComponentInChildren<RocketFire>();
        FindThisWeaponButton();
    }

    public override void Update() {
        base.Update();
        reloadRemainTime -= Time.deltaTime;
        if (reloadRemainTime <= 0) {
            // The reload is clamped at 0 so the next Shoot check passes immediately.
            reloadRemainTime = 0;
            if (rocketFire != null) {
                if (remainBulletCount > 0) {
                    // Shoot sets the reload before the 0.3 s wait, so this does not show the model
                    // again while the shot is pending.
                    rocketFire.gameObject.SetActive(true);
                }
            }
        }
    }

    public override Color GetRepresentativeColor() {
        return Color.red;
    }

    public override void SetRpgFlyingSpeed(float speed) {
        if (speed > 0f) {
            this.rpgFlyingSpeed = speed;
        }
    }

    public override void Shoot(bool withSound, OnConsumeAllBullets onConsumeCallback) {
        // Calls made during the reload are ignored. The 0.3 s delay counts toward the 1.5 s
        // reload.
        if (reloadRemainTime <= 0f) {
            reloadRemainTime = RELOAD_TIME;
            StartCoroutine(ActualShoot(withSound, onConsumeCallback));
        }
    }

    private IEnumerator ActualShoot(bool withSound, OnConsumeAllBullets onConsumeCallback) {
        yield return new WaitForSeconds(SHOOT_DELAY);
        if (rocketFire != null) {
            rocketFire.gameObject.SetActive(false);

            RaycastHit hit = hitTest();
            // When the ray hits a collider, the rocket aims at the hit point and arms its trigger
            // check. Otherwise it flies toward the crosshair's position, ignores contacts and only
            // disappears on its 5 s timer.
            rocketFire.Fire(rocketFire.gameObject.transform, hit.collider != null ? hit.point : crossHair.transform.position,
                    hit.collider != null, POWER, rpgFlyingSpeed);
            muzzleFlash.Stop();
            muzzleFlash.Play();
            oneShotAudioSource.Play();
        }
        ConsumeBullet(onConsumeCallback);
    }

    public override void OnSelected() {
        base.OnSelected();
        if (rocketFire != null) {
            rocketFire.gameObject.SetActive(true);
        }
    }

    public override float GetSingleShootDelay() {
        return SHOOT_DELAY;
    }

    public override ShakeSize GetShakeSize() {
        return ShakeSize.LARGE;
    }
}
