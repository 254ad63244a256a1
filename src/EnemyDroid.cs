/*
 * A boss variant of EnemySoldier that always fires a minigun and reacts to RPG hits with a camera
 * shake and a damage animation. On death it hides its UI and weapon, explodes and hides, then 1.5
 * s later reports the boss dead to BossManager and deactivates itself.
 */
using UnityEngine;

public class EnemyDroid : EnemySoldier {

    private CameraShake cameraShake;

    public Explosion explosion;

    public override void Awake()
    {
        base.Awake();

        keepOnScreenAfterShoot = true;
        teleportWayPoint = true;

        cameraShake = FindObjectOfType<CameraShake>();
    }

    public override void Start()
    {
        currentAppearance = normalAppearance;

        enemyShoot.SetWeaponType(WeaponType.Minigun);

        base.Start();
    }

    /// <summary>
    /// Ignores the requested type, so the droid keeps the minigun whatever base or outside code
    /// asks for.
    /// </summary>
    public override void SetWeaponType(WeaponType weaponType)
    {
        // 외부에서 다른 무기를 설정했어도 미니건 사용
        enemyShoot.SetWeaponType(WeaponType.Minigun);
    }
	
    public override void HitEffect(Vector3 hitPosition, bool hitByRPG, float remainHealthRatio, bool hitWeakPoint)
    {
        // RPG hits skip the soldier's usual hit effect and play a medium shake plus the Damage_t
        // trigger instead.
        if (hitByRPG)
        {
            ShakeCamera(ShakeSize.MEDIUM);
            anim.SetTrigger("Damage_t");
        }
        else
        {
            base.HitEffect(hitPosition, hitByRPG, remainHealthRatio, hitWeakPoint);
        }
    }
	
    public override void DieEffect()
    {
        isDead = true;

        enemyHealth.HideProgress();
        enemyShoot.HideWeapon();
        enemyProgress.HideProgress();

        explosion.Explode();

        ShakeCamera(ShakeSize.LARGE);

        Hide();

        // Boss death is reported 1.5 s after the explosion starts, not at once.
        Invoke("InvokeBossDead", 1.5f);
    }

    private void InvokeBossDead()
    {
        BossManager.instance.OnBossDead();
        gameObject.SetActive(false);
    }

    private void ShakeCamera(ShakeSize shakeSize)
    {
        cameraShake.StartShake(shakeSize);
    }
}
