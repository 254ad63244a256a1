/*
 * Moves a fired rocket in a straight line at a fixed speed (70 by default) toward its target,
 * optionally gliding first to the target's height. When FireToTheTarget arms it, a trigger contact
 * with a layer in the collidable mask explodes it. The contacted object and every
 * explosion-destroyable HitBehavior within 8 units then take the power as damage, each object
 * once, with camera shake, sound and a reused particle. The rocket hides 2 s after exploding, or
 * after 5 s if it never explodes. RocketFire's pool then reuses it through Reuse and
 * FireToTheTarget.
 */
using System.Collections.Generic;
using UnityEngine;

public class RocketHead : MonoBehaviour {

    private float flying_speed;
    private float DEFAULT_FLYING_SPEED = 70f;

    protected int power;
    protected bool destroyed;
    private Vector3 targetDirection;
    protected Vector3 targetPosition;
    /// <summary>
    /// When false, OnTriggerEnter ignores every contact, so the rocket only disappears on its 5 s
    /// timer.
    /// </summary>
    private bool didHitTarget;
    protected LayerMask collidableMask;

    public ParticleSystem trailGlowParticle;
    public ParticleSystem explosionParticle;
    public bool isHeavyRocket;
    private MeshRenderer meshRenderer;
    private AudioSource explosionAudioSource;
    private CameraShake cameraShake;

    private float EXPLOSION_PARTICLE_DURATION = 2f;
    private bool moveToLowerPosition;
    private Vector3 lowerStartPosition;
    private ParticleSystem explosionPs;
    private float ROCKETHEAD_EXPLOSION_RADIOUS = 8f;
    
    /// <summary>
    /// Game objects already damaged by the current blast; it is cleared at the start of each
    /// explosion.
    /// </summary>
    private List<GameObject> gotHitByThisExplodeObjectList = new List<GameObject>();

    public virtual void Awake() {
        flying_speed = DEFAULT_FLYING_SPEED;
        explosionAudioSource = GetComponent<AudioSource>();
        CreateCollidableMask();
        meshRenderer = GetComponent<MeshRenderer>();
        if (meshRenderer == null) { // when using heavy_bullet
            meshRenderer = GetComponentInChildren<MeshRenderer>();
        }
        cameraShake = FindObjectOfType<CameraShake>();
    }

    public virtual void CreateCollidableMask() {
        collidableMask = LayerMask.GetMask(
                        "BulletWall",
                        "Shootable",
                        "SoldierBody",
                        "CivilianBody"
                    );
    }

    private void Start() {
        // Start runs only once; Reuse() cancels this 5 second self-hide and sets it again at
        // every launch.
        Invoke("DestroyByTime", 5f);
    }

    public virtual void Update() {
  
       if (moveToLowerPosition) {
            // Lerp with 5 * deltaTime closes about 8% of the gap per frame at 60 fps. From 3 units
            // away, it takes about 39 frames (0.65 s) to come within 0.1. Forward motion is paused
            // during this glide.
            transform.position = Vector3.Lerp(transform.position, lowerStartPosition, 5f * Time.deltaTime);
            if (Vector3.Distance(transform.position, lowerStartPosition) < 0.1f) {
                moveToLowerPosition = false;
                // The direction is recomputed from the glide's end point, so the rocket then heads
                // straight at the target from there.
                targetDirection = (targetPosition - transform.position).normalized;
            }
        } else {
            transform.position += targetDirection * flying_speed * Time.deltaTime;
        }
    }

    public virtual void FixedUpdate() {
    }

    public virtual void OnTriggerEnter(Collider other) {
        if (!destroyed && didHitTarget && (other.gameObject) != null) {
            CheckHit(other.gameObject);
        }
    }

    public virtual void CheckHit(GameObject other) {
        if (!destroyed && Util.IsInLayer(other.gameObject, collidableMask)) {
            // DestroyThisRocket sets destroyed first, so later trigger contacts in this flight are
            // ignored.
            DestroyThisRocket();
            cameraShake.StartShake(ShakeSize.MEDIUM);

            ExplodeArroundObject(other);
        }
    }

    /// <summary>
    /// A rocket that times out hides with no explosion or damage.
    /// </summary>
    private void DestroyByTime() {
        if (!destroyed) {
            destroyed = true;
            Hide();
        }
    }

    protected void DestroyThisRocket() {
        if (!destroyed) {
            destroyed = true;
            if (meshRenderer != null) {
                meshRenderer.enabled = false;
            }
            trailGlowParticle.Stop();
            // The trail is deactivated here and reactivated by Reuse on the next launch.
            trailGlowParticle.gameObject.SetActive(false);
            InstantiateExplosionParticle();
            Invoke("Hide", EXPLOSION_PARTICLE_DURATION);
        }
    }

    private void Hide() {
        gameObject.SetActive(false);
    }

    public void Reuse() {
        // Cancels hide timers left from the last flight so they cannot deactivate the reused
        // rocket, then gives this flight its own 5 second self-hide.
        CancelInvoke();
        Invoke("DestroyByTime", 5f);
        destroyed = false;
        if (meshRenderer != null) {
            meshRenderer.enabled = true;
        }
        trailGlowParticle.gameObject.SetActive(true);
    }

    private void InstantiateExplosionParticle() {
        // PlayOneShot lets this explosion sound overlap one still playing from the same source.
        explosionAudioSource.PlayOneShot(explosionAudioSource.clip);
        if (explosionPs == null) {
            // Created once per rocket as a separate scene object, then moved and reactivated for
            // later explosions.
            explosionPs = Instantiate(explosionParticle, gameObject.transform.position, Quaternion.identity);
        } else {
            explosionPs.gameObject.SetActive(true);
            explosionPs.transform.position = gameObject.transform.position;
        }
        explosionPs.Stop();
        explosionPs.Play();
        Invoke("HideExplosionPs", EXPLOSION_PARTICLE_DURATION);
    }

    private void HideExplosionPs() {
        explosionPs.Stop();
        explosionPs.gameObject.SetActive(false);
    }

    /// <summary>
    /// The directly contacted object is damaged even if it says explosions cannot destroy it. Only
    /// its first HitBehavior is used, and it is listed by its own game object. Objects in the
    /// sphere are listed by GetAttahcedGameObject, so a body with several colliders or components
    /// is damaged once per blast. Every call passes Vector3.zero as the hit position and true for
    /// the explosive flag.
    /// </summary>
    private void ExplodeArroundObject(GameObject hitObject) {
        gotHitByThisExplodeObjectList.Clear();

        HitBehavior hit = hitObject.GetComponent<HitBehavior>();
        if (hit != null) {
            gotHitByThisExplodeObjectList.Add(hitObject);
            hit.GotHit(this.power, Vector3.zero, true);
        }
        Collider[] cols = Physics.OverlapSphere(gameObject.transform.position, ROCKETHEAD_EXPLOSION_RADIOUS);
        foreach (Collider col in cols) {
            HitBehavior[] hits = col.GetComponents<HitBehavior>();
            foreach (HitBehavior h in hits) {
                if (h.isDestroyableByExplosion() && !gotHitByThisExplodeObjectList.Contains(h.GetAttahcedGameObject())) {
                    gotHitByThisExplodeObjectList.Add(h.GetAttahcedGameObject());
                    h.GotHit(this.power, Vector3.zero, true);
                }
            }
        }

    }

    public void SetFlyingSpeed(float speed) {
        // This value persists on the pooled object across later launches.
        this.flying_speed = speed;
    }

    public void FireToTheTarget(Vector3 targetPosition, bool didHitTarget, int power, bool flyAtLowerPosition) {
        this.targetPosition = targetPosition;
        // RocketFire places the rocket before this call, so the direction starts from the launch
        // point.
        targetDirection = (targetPosition - transform.position).normalized;
        if (flyAtLowerPosition) {
            this.moveToLowerPosition = true;
            // This point keeps the rocket's x and z and takes the target's y. Example: from
            // (0,10,0) toward (50,2,30), the rocket first glides to (0,2,0).
            this.lowerStartPosition = new Vector3(transform.position.x, targetPosition.y, transform.position.z);
        } else {
            this.moveToLowerPosition = false;
        }

        this.didHitTarget = didHitTarget;
        this.power = power;
    }



}
