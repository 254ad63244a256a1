/*
 * Throws RPG grenades at the player on a timer. StartShoot sets a throw count, capped at one, and
 * zeroes the timer, so the next unpaused Update starts a throw coroutine and sets a random 1 to 2
 * s wait before the next one. Each throw plays the animation, waits 0.6 s, and launches toward a
 * point that Util.GetXRandomPosition derives from the player's RPG target. It then waits 2 s, and
 * when the count reaches zero the stop callback fires once.
 */
using UnityEngine;
using System;
using System.Collections;

public class EnemyGrenadeWeapon : EnemyWeapon
{
    public override void Awake()
    {
        base.Awake();
        POWER = 50;
        // RPG 수류탄을 던진다.
        weaponType = WeaponType.RPG;
    }

    private float RELOAD_MIN_TIME = 1f;
    private float RELOAD_MAX_TIME = 2f; // 떨어지는 시간 2초를 넘기지 않도록 한다.
    float reloadRemainTime;

    int MAX_THROW_COUNT = 1;

    private GameObject grenadePrefab;

    int shootCount;

    public GrenadeThrow grenadeThrow;

    public Transform grenadeStartPosition;
    Transform playerPositionForEnemyRPG;

    WaitForSeconds throwReadyDelay = new WaitForSeconds(0.6f);
    WaitForSeconds throwDelay = new WaitForSeconds(2f);

    public override void Start()
    {
        base.Start();

        // Uses the inherited player field; the target transform is cached once here and read again
        // on every throw.
        playerPositionForEnemyRPG = player.GetPositionForEmenyRPG();
    }

    void Update()
    {
        // While paused, the timer is frozen as well as the throws.
        if (paused || shootCount <= 0) return;

        reloadRemainTime -= Time.deltaTime;

        if (reloadRemainTime <= 0)
        {
            SetNextRandomReloadTime();
            StartCoroutine(ActualShoot());
        }
    }

    void SetNextRandomReloadTime()
    {
        reloadRemainTime = UnityEngine.Random.Range(RELOAD_MIN_TIME, RELOAD_MAX_TIME);
    }

    public override void StartShoot(int shootCount, Action callBack)
    {
        base.StartShoot(shootCount, callBack);

        this.shootCount = shootCount;

        // Larger requests are cut down, e.g. StartShoot(3, cb) gives exactly one throw.
        if (this.shootCount > MAX_THROW_COUNT)
        {
            this.shootCount = MAX_THROW_COUNT;
        }

        reloadRemainTime = 0;
    }

    IEnumerator ActualShoot()
    {
        anim.SetTrigger("Shoot_t");
        yield return throwReadyDelay;

        // Rechecked after the wait, since StopShoot may have zeroed the count while the animation
        // was playing.
        if (shootCount > 0)
        {
            grenadeThrow.Throw(grenadeStartPosition, Util.GetXRandomPosition(playerPositionForEnemyRPG.position, 1.0f), POWER);
        }

        --shootCount;
        if (shootCount == 0)
        {
            yield return throwDelay;
            OnShootFinished();
        }
        else
        {
            yield return throwDelay;
        }
    }

    public override void StopShoot()
    {
        shootCount = 0;
    }

    protected override void OnShootFinished()
    {
        if (onStopShootCallback != null)
        {
            // Copied and cleared before the call, so the callback fires at most once until it is
            // set again.
            Action callBack = onStopShootCallback;
            onStopShootCallback = null;
            callBack();
        }
    }

    public override void Pause()
    {
        paused = true;
    }

    public override void Resume()
    {
        paused = false;
        // A stop while paused is reported on resume; a finish already reported is not.
        if (shootCount <= 0)
        {
            OnShootFinished();
        }
    }
}
