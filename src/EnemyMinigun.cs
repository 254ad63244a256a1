/*
 * Enemy automatic weapon that fires for a length of time rather than shot by shot. StartShoot
 * turns the requested count into a duration and starts the animation, muzzle flash, tracer and
 * sound. It schedules OnShootFinished for the end of that duration and begins a player hit check
 * that repeats every 0.15 s while autoShootStarted stays true. In night mode, Update flickers the
 * gun light during firing. StopShoot cancels every pending Invoke and stops each effect.
 */
using UnityEngine;
using System;

public class EnemyMinigun : EnemyWeapon
{
    public override void Awake()
    {
        base.Awake();
        POWER = 10;
        weaponType = WeaponType.Minigun;
    }

    public ParticleSystem autoBulletTracer;
    public bool isHeavyGun;

    float GUN_LIGHT_PERIOD = 0.2f;

    float gunLightTimer;
    bool isNightMode;

    public override void Start()
    {
        base.Start();
        if (GameController.instance != null)
        {
            isNightMode = GameController.instance.isNightMode;
        }
    }

    public override void StartShoot(int shootCount, Action callBack)
    {
        base.StartShoot(shootCount, callBack);

        StartAutoShoot(shootCount);
    }

    void Update()
    {
        if (isNightMode && autoShootStarted)
        {
            // The light is switched on every frame and off only on the frame the 0.2 s timer runs
            // out, so it shows a one-frame dark flicker each period.
            gunLight.enabled = true;

            gunLightTimer -= Time.deltaTime;

            if (gunLightTimer <= 0)
            {
                gunLight.enabled = false;
                gunLightTimer = GUN_LIGHT_PERIOD;
            }
        }
    }

    float shootRemainTime;
    int shootCount;

    void StartAutoShoot(int sCount)
    {
        shootCount = sCount;

        // The duration is the clip length times the count, e.g. a 0.5 s clip and a count of 4 give
        // 2 s of firing.
        shootRemainTime = autoShotAudioSource.clip.length * shootCount;
        StartAutoShootForDuration(shootRemainTime);
    }

    void StartAutoShootForDuration(float duration)
    {
        autoShootStarted = true;

        anim.SetBool("Shoot_b", true);
        anim.SetBool("FullAuto_b", true);

        // A string-based Invoke; the CancelInvoke in StopShoot clears it together with the pending
        // hit check.
        Invoke("OnShootFinished", duration);

        muzzleFlash.Play();
        if (autoBulletTracer != null)
        {
            MakeLookAtPlayer(autoBulletTracer.gameObject);
            // Stopped before Play so the tracer restarts once it has been aimed.
            autoBulletTracer.Stop();
            autoBulletTracer.Play();
        }
        autoShotAudioSource.Play();

        StartCheckPlayerHit();
    }

    void MakeLookAtPlayer(GameObject go)
    {
        Transform target = player.GetPositionForEmeny();

        go.transform.LookAt(target);
    }

    public override void StopShoot()
    {
        CancelInvoke();
        StopAutoShoot();
    }

    void StopAutoShoot()
    {
        if (autoBulletTracer != null)
        {
            autoBulletTracer.Stop();
        }
        autoShootStarted = false;

        if (isNightMode)
        {
            gunLight.enabled = false;
        }

        anim.SetBool("Shoot_b", false);
        anim.SetBool("FullAuto_b", false);

        muzzleFlash.Stop();
        autoShotAudioSource.Stop();
    }

    protected override void OnShootFinished()
    {
        // While paused, the scheduled finish does nothing: neither the stop nor the callback
        // happens.
        if (!paused)
        {
            StopShoot();

            if (onStopShootCallback != null)
            {
                onStopShootCallback();
            }
        }
    }

    void StartCheckPlayerHit()
    {
        DoPlayerHitCheck();
    }

    void DoPlayerHitCheck()
    {
        if (autoShootStarted)
        {
            float nextHitCheckTimeRemain = 0.15f;

            PlayerHitCheck();

            // Reschedules itself, so the loop ends when autoShootStarted is false at the next call
            // or when CancelInvoke runs.
            Invoke("DoPlayerHitCheck", nextHitCheckTimeRemain);
        }
    }

    void PlayerHitCheck()
    {
        if (!autoShootStarted) return;

        // Applies POWER on each check, so damage builds with every 0.15 s of firing.
        player.CheckHitOrHidden(POWER, false, isHeavyGun);
    }
}
