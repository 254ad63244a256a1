/*
 * Rocket launcher. Fire plays the sound and muzzle flash and launches a rocket through rocketFire
 * toward the target passed through Util.GetXRandomPosition. It then hides this object's rocket
 * mesh and reports the shot finished at once. Update counts down a 2 second reload and then shows
 * the mesh again.
 */
using UnityEngine;

public class MachineMissileFire : MachineFire
{
    public RocketFire rocketFire;
    public float flyingSpeed;
    public ParticleSystem muzzleFlash;
    public AudioSource fireSound;

    public bool flyAtLowerPosition;

    public bool canColideWithEnemyObject = true;

    private MeshRenderer rocketHeadRenderer;
    private bool fired;
    private  float reloadTimer;

    

    public override void Awake()
    {
        weaponType = WeaponType.RPG;
        rocketHeadRenderer = GetComponent<MeshRenderer>();
    }

    public override void Fire(Vector3 targetPosition, int power, System.Action onFinishFireCallback)
    { 
        fireSound.Play();
        muzzleFlash.Stop();
        muzzleFlash.Play();

        RocketHead head = rocketFire.Fire(rocketFire.gameObject.transform,  Util.GetXRandomPosition(targetPosition , 1), true, power, flyingSpeed, flyAtLowerPosition);

        if(head != null)
        {
            EnemyRocketHead  enemyRocketHead = head.GetComponent<EnemyRocketHead>();

            // Only rockets carrying EnemyRocketHead get the collision setting.
            if(enemyRocketHead != null) enemyRocketHead.SetCallidableWithEnemyObject(canColideWithEnemyObject);
        }

        HideRocketHead();

        // This is called right after launch with no null check, so callers must pass a callback.
        onFinishFireCallback();
    }

    public override void Update()
    {
        if(fired)
        {
            reloadTimer -= Time.deltaTime;
            if (reloadTimer <= 0) ShowRocketHead();
        }
    }

    void HideRocketHead()
    {
        // Without a MeshRenderer no reload runs and fired stays false.
        if (rocketHeadRenderer != null)
        {
            rocketHeadRenderer.enabled = false;
            fired = true;
            reloadTimer = 2f;
        }
    }

    void ShowRocketHead()
    {
        if (rocketHeadRenderer != null)
        {
            rocketHeadRenderer.enabled = true; fired = false; 
        }
    }
}
