/*
 * Runs one pooled soldier through a shoot cycle: StartShootingProgress starts an EnemyProgress
 * wait, its end starts EnemySoldierShoot, and OnShootFinished then crouches and repeats, keeps
 * moving, starts over or hides the soldier. Set resets per-spawn state, SetWeaponType picks the
 * visible appearance, and SetAttackSetting copies the timing ranges read by GetIdleTime,
 * GetWeaponLoadingTime and HideDelayed. StartDie plays effects and one second later deactivates
 * the object and reports the kill, while hiding reports through OnHidden. The shared isDead flag
 * keeps a soldier from being reported twice in one life, and Reuse clears it and cancels pending
 * Invoke calls.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

public class EnemySoldier : EnemyBehavior
{
    /// <summary>
    /// BASE_HEALTH takes this value as its initializer, and GetBaseHealth returns BASE_HEALTH
    /// rather than this field.
    /// </summary>
    public static int DEFAULT_HEALTH = 40;

    public int BASE_HEALTH = DEFAULT_HEALTH;

    public EnemyAppearance normalAppearance;
    public EnemyAppearance rocketAppearance;
    /// <summary>
    /// Assigned only in SetWeaponType; Hide, Show, PlayDieParticle and SetInFraredColor read it
    /// without a null check, so SetWeaponType has to run before them.
    /// </summary>
    protected EnemyAppearance currentAppearance;

    public ParticleSystem dieParticle;
    public AudioSource dieSound;
    /// <summary>
    /// Hide disables these and Show enables them again, so they take no hits while the soldier is
    /// hidden.
    /// </summary>
    public Collider[] bulletColliders;

    /// <summary>
    /// Stays -1 until the spawner calls SetSpawnedPositionIndex.
    /// </summary>
    private int spawnedPositionIndex = -1;

    //Shoot Settings
    private float shoot_idle_min_time;
    private float shoot_idle_max_time;
    public float hide_delay_min_time = 0.5f;
    public float hide_delay_max_time = 3.0f;
    public float shoot_loading_min_time = 1.0f;
    public float shoot_loading_max_time = 3.0f;

    /// <summary>
    /// Range of the wait in StartOverAfter between teleporting and reappearing.
    /// </summary>
    private float start_over_delay_min_time = 3.0f;
    private float start_over_delay_max_time = 12.0f;

    /// <summary>
    /// Set by StartDie and Hibernate and cleared by Reuse; StartDie, OnHidden and Flash all return
    /// early while it is true.
    /// </summary>
    protected bool isDead = false;
    private bool isNightMode;

    protected EnemySoldierManager enemyManager;
    protected EnemySoldierShoot enemyShoot;
    protected EnemySoldierMovement enemyMovement;
    protected EnemyProgress enemyProgress;
    protected EnemyHealth enemyHealth;
    private EnemySoldierSpawner spawner;
    private PinchZoomController pinchZoom;
    protected Animator anim;
    private bool ableToCrouchAndRepeatShootSection = false;
    /// <summary>
    /// Extra crouch-then-shoot rounds left; Set draws 1 or 2, because the int overload of
    /// Random.Range excludes its upper bound.
    /// </summary>
    private int crouchAndShootSectionRepeatCount;
    private bool crouched = false;
    /// <summary>
    /// Seconds left in the current crouch; Update counts it down only while crouched is true.
    /// </summary>
    private float crouchTimer;
    private float MIN_CROUCH_TIME = 2.0f;
    private float MAX_CROUCH_TIME = 3.0f;
    private Parachute parachute = null;
    /// <summary>
    /// When true, a soldier that cannot move again stays on screen and restarts through
    /// StartOverAfter instead of hiding.
    /// </summary>
    protected bool keepOnScreenAfterShoot = false;
    protected bool teleportWayPoint = false;//it's either movement or teleportation

    private bool shootStarted = false;
    private bool onBoardVehicle = false;

    private bool isWeaponSaved = false;
    /// <summary>
    /// Never reassigned here, so a grenade throw always switches back to the Minigun, which is also
    /// the only weapon SaveCurrentWeaponForThrowGrenade swaps out.
    /// </summary>
    private WeaponType savedWeaponType = WeaponType.Minigun;

    /// <summary>
    /// One instance per soldier; SetRespawnInfo overwrites its values through Set instead of
    /// replacing it.
    /// </summary>
    private EnemyRespawnInfo respawnInfo = new EnemyRespawnInfo();

    private Vector3 tempVec;

    /// <summary>
    /// EnemySoldierShoot is looked up in children, the other components on this object, and the
    /// manager and zoom controller in the scene.
    /// </summary>
    public virtual void Awake()
    {
        enemyManager = GameObject.FindObjectOfType<EnemySoldierManager>();
        enemyShoot = GetComponentInChildren<EnemySoldierShoot>();
        enemyMovement = GetComponent<EnemySoldierMovement>();
        enemyProgress = GetComponent<EnemyProgress>();
        enemyHealth = GetComponent<EnemyHealth>();
       
        pinchZoom = GameObject.FindObjectOfType<PinchZoomController>();
        anim = GetComponent<Animator>();
    }

    public virtual void Start()
    {
    }

    /// <summary>
    /// Call after SetWeaponType, because the infrared branch reads currentAppearance and the
    /// animator weapon index is taken from the weapon already set.
    /// </summary>
    public void Set()
    {
        isNightMode = GameController.instance.isNightMode;

        crouched = false;
        anim.SetBool("Crouch_b", false);
        shootStarted = false;
        isWeaponSaved = false;

        ableToCrouchAndRepeatShootSection = false;
        crouchTimer = 0;
        crouchAndShootSectionRepeatCount = Random.Range(1, 3);

        // At night through a zoomed scope the soldier turns infrared; otherwise it flashes five
        // times with hit set to false.
        if (isNightMode && pinchZoom.IsZoomedIn())
            SetInFraredColor(true);
        else
            Flash(5, false);

        anim.SetInteger("WeaponType_int", (int)Weapon.GetWeaponAnimationIndexOfType(enemyShoot.GetWeaponType()));

        enemyMovement.Set();
    }

    public virtual void OnDestroy()
    {
        CancelInvoke();
    }

    public void DeactivateParachute()
    {
        if(parachute != null)
        {
            parachute.Deactivate();
        }
    }

    public bool HasParachute()
    {
        return (parachute != null && parachute.isFalling());
    }

    public void SetRespawnInfo(EnemySpawnInfo sInfo, WeaponType wType, EnemyAttackSetting aSetting, int sIndex, int aHelth)
    {
        respawnInfo.Set(sInfo, wType, aSetting, sIndex, aHelth);
    }

    public EnemyRespawnInfo GetRespawnInfo()
    {
        return respawnInfo;
    }

    public void SetOnBoardVehicle(bool val)
    {
        onBoardVehicle = val;
    }

    public bool IsOnBoardVehicle()
    {
        return onBoardVehicle;
    }

    /// <summary>
    /// Only a Minigun soldier switches to grenades; OnShootFinished switches it back once the throw
    /// ends.
    /// </summary>
    public void SaveCurrentWeaponForThrowGrenade()
    {
        if(enemyShoot.GetWeaponType() == WeaponType.Minigun)
        {
            isWeaponSaved = true;
            enemyShoot.SetWeaponType(WeaponType.Grenade);
            anim.SetInteger("WeaponType_int", (int)Weapon.GetWeaponAnimationIndexOfType(WeaponType.Grenade));
        }
    }

    /// <summary>
    /// The progress runs for the current weapon and calls OnShootWaitProgressEnd when it finishes,
    /// which then starts the actual shot.
    /// </summary>
    public void StartShootingProgress(bool crouchable)
    {
        shootStarted = true;
        ableToCrouchAndRepeatShootSection = crouchable;
        enemyProgress.StartProgress(enemyShoot.GetWeaponType(), OnShootWaitProgressEnd);
    }

    /// <summary>
    /// Counts the crouch down each frame; once it reaches zero the soldier stands up and the shoot
    /// progress starts again.
    /// </summary>
    public virtual void Update()
    {
        if(crouched == true)
        {
            crouchTimer -= Time.deltaTime;
            if(crouchTimer <= 0)
            {
                StandUpAndStartShootProgressAgain();
            }
        }
    }

    /// <summary>
    /// An RPG brings up the rocket appearance and every other type uses the normal one;
    /// currentAppearance follows that choice.
    /// </summary>
    public virtual void SetWeaponType(WeaponType weaponType)
    {
        if(weaponType == WeaponType.RPG)
        {
            normalAppearance.Hide();
            rocketAppearance.Show();
            currentAppearance = rocketAppearance;
        }
        else
        {
            normalAppearance.Show();

            if(rocketAppearance != null)
                rocketAppearance.Hide();

            currentAppearance = normalAppearance;
        }
        
        enemyShoot.SetWeaponType(weaponType);
    }

    public override int GetBaseHealth()
    {
        return BASE_HEALTH;
    }

    private void OnShootWaitProgressEnd()
    {
        enemyShoot.StartShoot(OnShootFinished);
    }

    public override void DieEffect()
    {
        StartDie();
    }

    public void SetSpawnedPositionIndex(int index)
    {
        spawnedPositionIndex = index;
    }

    public int GetSpawnedPositionIndex()
    {
        return spawnedPositionIndex;
    }

    public void SetSpawner(EnemySoldierSpawner spawner)
    {
        this.spawner = spawner;
    }

    public EnemySoldierSpawner GetSpawner()
    {
        return spawner;
    }

    /// <summary>
    /// The attack counts depend on the weapon already set, so call SetWeaponType first or an RPG
    /// soldier gets the regular soldier counts.
    /// </summary>
    public void SetAttackSetting(EnemyAttackSetting attackSetting)
    {
        shoot_idle_min_time = attackSetting.soldier_shoot_idle_min_time;
        shoot_idle_max_time = attackSetting.soldier_shoot_idle_max_time;

        shoot_loading_min_time = attackSetting.soldier_shoot_loading_min_time;
        shoot_loading_max_time = attackSetting.soldier_shoot_loading_max_time;

        hide_delay_min_time = attackSetting.soldier_hide_delay_min_time;
        hide_delay_max_time = attackSetting.soldier_hide_delay_max_time;

        if (enemyShoot.GetWeaponType() == WeaponType.RPG)
        {
            enemyShoot.SetAttackCount((int)attackSetting.soldier_rpg_min_attack_count,(int)attackSetting.soldier_rpg_max_attack_count);
        }
        else
        {
            enemyShoot.SetAttackCount((int)attackSetting.soldier_min_attack_count, (int)attackSetting.soldier_max_attack_count);
        }
    }

    private void SetShootIdleTime(float min, float max)
    {
        this.shoot_idle_min_time = min;
        this.shoot_idle_max_time = max;
    }

    public void SetRpgFlyingSpeed(float speed)
    {
        enemyShoot.SetRpgFlyingSpeed(speed);
    }

    /// <summary>
    /// Runs once per life; clearing crouched stops Update from restarting the shoot progress, and
    /// OnDead fires one second later, after the particle and sound have started.
    /// </summary>
    public void StartDie()
    {
        if (isDead == false)
        {
            enemyMovement.Stop();

            DeactivateParachute();

            isDead = true;
            crouched = false;
            HideElements();
            PlayDieParticle();
            PlayDieSound();

            Invoke("OnDead", 1.0f);
        }
    }

    private void HideElements()
    {
        enemyHealth.HideProgress();
        enemyShoot.HideWeapon();
        enemyProgress.HideProgress();
    }

    /// <summary>
    /// CancelInvoke drops any OnDead, OnHidden or ContinueMove still pending from the previous
    /// life; a null respawnInfo restores health 0.
    /// </summary>
    public void Reuse(EnemyRespawnInfo respawnInfo)
    {
        CancelInvoke();

        isDead = false;
        enemyHealth.Restore(respawnInfo == null ? 0 : respawnInfo.health);
        enemyProgress.ResetValues();
        enemyMovement.MakeLookAtPlayer();
        Show();
    }

    protected void PlayDieParticle()
    {
        currentAppearance.Hide();
        dieParticle.Play();
    }
   
    private void PlayDieSound()
    {
        dieSound.PlayOneShot(dieSound.clip);
    }

    /// <summary>
    /// Deactivates the object first, then lets EnemySoldierManager count the kill.
    /// </summary>
    public virtual void OnDead()
    {
        gameObject.SetActive(false);
        enemyManager.OnEnemyKilled(this);
    }

    /// <summary>
    /// Waits a random time in the hide delay range, 0.5 to 3 s with the defaults, before calling
    /// OnHidden.
    /// </summary>
    public void HideDelayed()
    {
        float delay = Random.Range(hide_delay_min_time, hide_delay_max_time);
        Invoke("OnHidden", delay);
    }

    public void HideImmediately()
    {
        OnHidden();
    }

    /// <summary>
    /// Skipped after death, so a soldier killed during the hide delay is reported only as killed
    /// and not also as hidden.
    /// </summary>
    public void OnHidden()
    {
        if (isDead == false)
        {
            HideElements();
            gameObject.SetActive(false);
            enemyManager.OnEnemyHidden(this);
        }
    }

    public override void HitEffect(Vector3 hitPosition, bool hitByRPG, float remainHealthRatio, bool hitWeakPoint)
    {
        Flash(1, true);
    }

    /// <summary>
    /// Does nothing once dead; the appearance and the shoot component are each checked for null
    /// before flashing.
    /// </summary>
    public void Flash(int count, bool hit)
    {
        if (isDead == true)
            return;

        if(currentAppearance != null)
            currentAppearance.Flash(count, hit);

        if(enemyShoot != null)
            enemyShoot.FlashWeapon(count, hit);
    }

    public void SetInFraredColor(bool infrared)
    {
        currentAppearance.SetInFraredColor(infrared);
    }

    public override float GetIdleTime()
    {
        return Random.Range(shoot_idle_min_time, shoot_idle_max_time);
    }

    public override float GetWeaponLoadingTime()
    {
        return Random.Range(shoot_loading_min_time, shoot_loading_max_time);
    }

    public override bool IsContinuouslyShootingEnemy()
    {
        return false;
    }

    /// <summary>
    /// Setting isDead turns later OnHidden, StartDie and Flash calls into no-ops; shooting is
    /// stopped only while the object is still active.
    /// </summary>
    public void Hibernate()
    {
        isDead = true;
        CancelInvoke();

        enemyMovement.Stop();
        DeactivateParachute();

        if (gameObject.activeSelf == true)
        {
            enemyShoot.StopShoot();
        }
        
        gameObject.SetActive(false);
    }

    public void StartShake()
    {
    }

    /// <summary>
    /// With crouching allowed and a repeat count of 2, the order is: shoot, crouch, shoot, crouch,
    /// shoot, then move, start over or hide.
    /// </summary>
    public void OnShootFinished()
    {
        if (isWeaponSaved)
        {
            enemyShoot.SetWeaponType(savedWeaponType);
            anim.SetInteger("WeaponType_int", (int)Weapon.GetWeaponAnimationIndexOfType(savedWeaponType));
            isWeaponSaved = false;
        }
        
        // Crouch lowers the count by one, so the soldier crouches no more times than the number
        // drawn in Set.
        if (ableToCrouchAndRepeatShootSection && crouchAndShootSectionRepeatCount > 0)
        {
            Crouch();
        }
        else
        {
            bool moveAgain = enemyMovement.CanMoveAgain();
            if (moveAgain)
            {
                Invoke("ContinueMove", 0.3f);
            }
            else
            {
                if (keepOnScreenAfterShoot)
                {
                    StartCoroutine("StartOverAfter");
                }
                else
                {
                    HideDelayed();
                }
            }
        }
    }

    private void ContinueMove()
    {
        enemyMovement.ContinueMovement();
    }

    /// <summary>
    /// Waits one hide delay, then either hides, teleports and reappears after 3 to 12 s to shoot
    /// again, or starts moving again in place.
    /// </summary>
    IEnumerator StartOverAfter()
    {
        float delay = Random.Range(hide_delay_min_time, hide_delay_max_time);
        yield return new WaitForSeconds(delay);

        if (teleportWayPoint)
        {
            Hide();
            enemyMovement.TeleportToRandomPoint(false);

            delay = Random.Range(start_over_delay_min_time, start_over_delay_max_time);
            yield return new WaitForSeconds(delay);

            Show();
            StandUpAndStartShootProgressAgain();
        }
        else
        {
            enemyMovement.StartMovement();
        }
    }

    /// <summary>
    /// Besides the visuals, this turns off the bullet colliders; Show undoes each of these steps.
    /// </summary>
    protected void Hide()
    {
        currentAppearance.Hide();
        enemyShoot.HideWeapon();
        if(enemyHealth != null)
            enemyHealth.HideProgress();
        if(bulletColliders != null)
        {
            foreach (Collider bulletCollider in bulletColliders)
            {
                bulletCollider.enabled = false;
            }
        }
    }

    private void Show()
    {
        currentAppearance.Show();
        enemyShoot.ShowWeapon();
        if(enemyHealth != null)
            enemyHealth.ShowProgress();
        if (bulletColliders != null)
        {
            foreach (Collider bulletCollider in bulletColliders)
            {
                bulletCollider.enabled = true;
            }
        }
    }

    /// <summary>
    /// The crouch lasts a random 2 to 3 s; Update stands the soldier up when the timer runs out.
    /// </summary>
    private void Crouch()
    {
        crouchAndShootSectionRepeatCount--;

        anim.SetBool("Crouch_b", true);

        crouchTimer = Random.Range(MIN_CROUCH_TIME, MAX_CROUCH_TIME);
        crouched = true;
    }

    /// <summary>
    /// Restarts the progress with the current weapon type, which OnShootFinished has already
    /// switched back after a grenade.
    /// </summary>
    private void StandUpAndStartShootProgressAgain()
    {
        crouched = false;
        anim.SetBool("Crouch_b", false);

        enemyProgress.StartProgress(enemyShoot.GetWeaponType(), OnShootWaitProgressEnd);
    }

    public void SetParachute(Parachute parachute)
    {
        this.parachute = parachute;
    }

    public bool IsShootStarted()
    {
        return shootStarted;
    }

    public void SetOnlyGotHitByZoom(bool val)
    {
        enemyHealth.SetOnlyGotHitByZoom(val);
    }

    public void RestoreHealth(int health)
    {
        enemyHealth.Restore(health);
    }
}
