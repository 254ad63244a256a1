/*
 * Fires a minigun burst. Fire stores the finish callback and starts the muzzle flash, tracer and
 * shot audio, while a timed Invoke ends the burst after a whole number of audio clip lengths.
 * During the burst the player is checked for hits every 0.15 seconds until StopShoot clears
 * autoShootStarted. The finish callback runs only when the burst ends on its own.
 */
using UnityEngine;

public class MachineGunFire : MachineFire
{
    public ParticleSystem muzzleFlash;
    public AudioSource autoShotAudioSource;

    public ParticleSystem autoBulletTracer;
    System.Action finishFireCallback;

    bool autoShootStarted;

    private Player player;

  

    int min_attack_count = 1;
    int max_attack_count = 3;

    /// <summary>
    /// Damage per hit check; the power passed to Fire is not used here.
    /// </summary>
    private int POWER = 10;

    public override void Awake()
    {
        weaponType = WeaponType.Minigun;
        player = FindObjectOfType<Player>();
    }

    public override void Fire(Vector3 targetPosition, int power, System.Action finishFireCallback)
    {
        this.finishFireCallback = finishFireCallback;


        StartAutoShoot();
    }

    private void StartAutoShoot()
    {
        autoShootStarted = true;
        // The int upper bound is exclusive, so this is 1 or 2; with a 0.8 s clip a burst lasts 0.8
        // or 1.6 s.
        int attackCount = Random.Range(min_attack_count, max_attack_count);
        float time = autoShotAudioSource.clip.length * attackCount;
        Invoke("OnShootFinished", time);


        muzzleFlash.Play();


        if (autoBulletTracer != null)
        {
            // The tracer is aimed once, at burst start, toward the player's target point.
            MakeLookAtPlayer(autoBulletTracer.gameObject);
            autoBulletTracer.Stop();
            autoBulletTracer.Play();
        }

        autoShotAudioSource.Play();

        StartCheckPlayerHit();
    }

    void OnShootFinished()
    {
        StopShoot();
        if (finishFireCallback != null) finishFireCallback();
    }

    public void StopShoot()
    {
        autoShootStarted = false;

        muzzleFlash.Stop();

        autoShotAudioSource.Stop();

        if (autoBulletTracer != null)
        {
            autoBulletTracer.Stop();
        }
    }

    public override void StopFire()
    {
        // Drops the burst's pending end and hit checks, so a new Fire runs on its own.
        CancelInvoke();
        StopShoot();
    }


    private void StartCheckPlayerHit()
    {
        DoPlayerHitCheck();
    }

    void DoPlayerHitCheck()
    {
        // Clearing the flag ends this self-rescheduling chain at its next tick.
        if (!autoShootStarted) return;
        float checkInterval = 0.15f;
        PlayerHitCheck();

        Invoke("DoPlayerHitCheck", checkInterval);
    }

    void PlayerHitCheck()
    {
        if (!autoShootStarted) return;
              
        player.CheckHitOrHidden(POWER, false, true);
    }

    private void MakeLookAtPlayer(GameObject go)
    {
        Transform targetPos = player.GetPositionForEmeny();
        go.transform.LookAt(targetPos);
    }
}
