/*
 * Base weapon behaviour that turns toward the crosshair object, raycasts from the main camera
 * through it, and damages any HitBehavior on the collider it hits. Each shot spends one bullet
 * unless the weapon is unlimited. The new count goes to the matching WeaponButton, which also
 * stores it in WeaponManager. At zero the count is saved and a callback reports it, delayed by
 * oneShotTime when that is positive. FindThisWeaponButton must run after Awake fills weaponButtons
 * and after weaponType is set. Subclasses override the virtual hooks for auto fire, shake size,
 * colour and RPG speed.
 */
using UnityEngine;

public class Weapon : MonoBehaviour {
    protected int POWER; 
    protected GameObject crossHair;

    /// <summary>
    /// Maximum ray length for hitTest, in world units.
    /// </summary>
    protected float HITABLE_DISTANCE = 600f;
    protected int hitableMask;

    /// <summary>
    /// Stays null until FindThisWeaponButton finds a match, and while it is null
    /// UpdateRemainBulletCountsImage does nothing.
    /// </summary>
    WeaponButton thisWeaponButton;
    protected WeaponType weaponType;

    public AudioSource oneShotAudioSource;
    public AudioSource autoShotAudioSource;
    public ParticleSystem muzzleFlash;
    public ParticleSystem bulletTracer;

    public bool unlimitedDebug;

    protected bool canAutoShoot;
    protected bool unLimitedBullets;
    protected float oneShotTime;
    protected int remainBulletCount;
    protected float reloadRemainTime;

    private float DIRECTION_TUNE_INTERVAL = 0.1f;
    WeaponButton[] weaponButtons;
    /// <summary>
    /// Counts down in seconds, so the weapon re-aims at most once per DIRECTION_TUNE_INTERVAL
    /// instead of every frame.
    /// </summary>
    private float directionTuneTimer;

    public virtual void Awake()
    {        

        // Only colliders on these four layers can stop the shooting ray.
        hitableMask = LayerMask.GetMask(
            "Shootable",
            "BulletWall",
            "Guidable",
            "Civilian");

        weaponButtons = FindObjectsOfType<WeaponButton>();
    }

    protected void FindThisWeaponButton()
    {
        foreach (var weaponButton in weaponButtons)
        {
            // The first button whose type matches is used, and any later duplicates are ignored.
            if (weaponButton.weaponType == weaponType)
            {
                thisWeaponButton = weaponButton;
                break;
            }
        }
    }

    void Start()
    {
        // If the scene has no CrosshairMovement, crossHair stays null and Update never aims.
        if (FindObjectOfType<CrosshairMovement>() != null)
        {
            crossHair = FindObjectOfType<CrosshairMovement>().gameObject;
        }
    }

    public delegate void OnConsumeAllBullets();
    public virtual void Update()
    {
        if (crossHair != null)
        {
            directionTuneTimer -= Time.deltaTime;
            // At 60 frames per second, deltaTime is about 0.0167, so the timer expires every sixth
            // frame.
            if (directionTuneTimer <= 0)
            {
                gameObject.transform.LookAt(crossHair.transform);
                directionTuneTimer = DIRECTION_TUNE_INTERVAL;
            }
        }
    }

    //게이지에 보여줄 색깔
    public virtual Color GetRepresentativeColor()
    {
        return Color.white;
    }

    public static WeaponAnimationIndex GetWeaponAnimationIndexOfType(WeaponType weaponType)
    {
        WeaponAnimationIndex index;
        // Types without their own case fall back to the AK animation.
        switch (weaponType)
        {
            case WeaponType.AK:
                index = WeaponAnimationIndex.AK;
                break;
            case WeaponType.Minigun:
                index = WeaponAnimationIndex.Minigun;
                break;
            case WeaponType.RPG:
                index = WeaponAnimationIndex.RPG;
                break;
            case WeaponType.Grenade:
                index = WeaponAnimationIndex.Grenade;
                break;
            default:
                index = WeaponAnimationIndex.AK;
                break;
        }
        return index;
    }
    public void SetRemainBulletCount(int count)
    {
        this.remainBulletCount = count;
    }

    public bool CanShootNow()
    {
        // This only checks the timer and clamps negative values to zero. Nothing here counts it
        // down.
        if (reloadRemainTime <= 0)
        {
            reloadRemainTime = 0;
            return true;
        }
        return false;
    }

    public bool CanAutoShoot()
    {
        return canAutoShoot && remainBulletCount > 0;
    }

    public virtual void OnSelected()
    {
        // The button is refreshed here only for an empty weapon, so its dimmed look appears on
        // selection.
        if(remainBulletCount <= 0)
        {
            UpdateRemainBulletCountsImage();
        }
    }

    public WeaponType GetWeaponType()
    {
        return weaponType;
    }

    public float GetOneShotTime()
    {
        return oneShotTime;
    }

    public virtual void Shoot(bool withSound, OnConsumeAllBullets onConsumeCallback)
    {
        // Stopping before Play restarts the particle effects for each shot, even while the
        // previous one is still playing.
        bulletTracer.Stop();
        bulletTracer.Play();
        muzzleFlash.Stop();
        muzzleFlash.Play();
        if (withSound && oneShotAudioSource != null)
        {
            oneShotAudioSource.PlayOneShot(oneShotAudioSource.clip);
        }
    

        RaycastHit hit = hitTest();
        // A missed raycast leaves hit at its default, so collider is null and no damage is dealt.
        if (hit.collider != null)
        {   
            HitBehavior hitable = hit.collider.GetComponent<HitBehavior>();
            if (hitable != null)
            {
                hitable.GotHit(POWER, hit.point,false);
            }
        }

        ConsumeBullet(onConsumeCallback);
    }

    protected RaycastHit hitTest()
    {
        RaycastHit hit;
        // The ray starts at the camera and passes through the crosshair, so it goes where the
        // crosshair appears on screen, not from the weapon.
        Vector3 direction = (crossHair.transform.position - Camera.main.transform.position).normalized;
        if (Physics.Raycast(Camera.main.transform.position, direction, out hit, HITABLE_DISTANCE, hitableMask))
        {
        }
        return hit;
    }

    public void ConsumeBullet(OnConsumeAllBullets callBack)
    {
        if (unlimitedDebug)
        {
        }

        if (unLimitedBullets)
        {
            return;
        }
        // Example: a count of 1 becomes 0 and fires the callback. A count already at 0 becomes -1,
        // is clamped back to 0, and fires the callback again.
        remainBulletCount--;
        if(remainBulletCount <=0)
        {
            remainBulletCount = 0;
        }
        UpdateRemainBulletCountsImage();
        if (remainBulletCount == 0)
        {            
            if (oneShotTime > 0)
            {
                // Invoke takes only a method name, so the callback is parked in a field until
                // CallbackWithDelay runs.
                delayedCallback = callBack;
                Invoke("CallbackWithDelay", oneShotTime);
            }
            else
            {
                callBack();
            }
            // Nonzero counts reach WeaponManager only through the button update above, so a weapon
            // without a button is saved only when it empties.
            SaveBulletCount();
        }        
    }

    public virtual void SaveBulletCount()
    {
        WeaponManager.instance.SetRemainBulletCount(weaponType, remainBulletCount);
    }

    void CallbackWithDelay()
    {
        delayedCallback();
    }

    public bool HasUnlimitedBullets()
    {
        return unLimitedBullets;
    }

    void UpdateRemainBulletCountsImage()
    {
        if(unLimitedBullets == false)
        {
            if (thisWeaponButton)
            {
                thisWeaponButton.UpdateRemainBulletsProgress(remainBulletCount);               
            }
            
        }       
    }

    /// <summary>
    /// A second empty-out before the delay ends overwrites this callback.
    /// </summary>
    OnConsumeAllBullets delayedCallback;

    /// <summary>
    /// These are empty hooks for subclasses to override.
    /// </summary>
    public virtual void StartAutoShoot(OnConsumeAllBullets onConsumeCallback)
    {

    }
    public virtual void StopAutoShoot()
    {

    }

    public virtual float GetSingleShootDelay()
    {
        return 0.0f;
    }
    public virtual ShakeSize GetShakeSize()
    {
        return ShakeSize.SMALL;
    }

    public virtual void SetRpgFlyingSpeed(float speed)
    {

    }
}
