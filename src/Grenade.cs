/*
 * Flies a thrown grenade on a ballistic arc and explodes it on its first trigger contact with a
 * layer in its collidable mask. The contacted object and every explosion-destroyable HitBehavior
 * within 6 units take the stored power as damage, each object once. The explosion also shakes the
 * camera, plays a sound and shows a particle that is created once and then reused. The grenade
 * hides its mesh at once and deactivates itself 2 s later. Set must run before FlyToTheTarget on
 * each throw.
 */
using System.Collections.Generic;
using UnityEngine;

public class Grenade : MonoBehaviour {

    protected int power;
    private Rigidbody rb;
    private bool destroyed;
    private CameraShake cameraShake;

    protected LayerMask collidableMask;
    private MeshRenderer meshRenderer;
    private AudioSource explosionAudioSource;
    /// <summary>
    /// Game objects already damaged by the current blast; it is cleared at the start of each
    /// explosion.
    /// </summary>
    private List<GameObject> gotHitByThisExplodeObjectList = new List<GameObject>();

    public ParticleSystem explosionParticle;
    /// <summary>
    /// Explosion particle instance for this grenade, created on the first explosion as a separate
    /// scene object and reactivated afterwards.
    /// </summary>
    private ParticleSystem explosionPs;
    private float EXPLOSION_PARTICLE_DURATION = 2f;
    private float EXPLOSION_RADIOUS = 6f;

    private void Awake() {
        rb = GetComponent<Rigidbody>();
        cameraShake = FindObjectOfType<CameraShake>();
        meshRenderer = GetComponent<MeshRenderer>();
        explosionAudioSource = GetComponent<AudioSource>();
        CreateCollidableMask();
    }

    private void Start() {
        // Schedules a 5 second self-hide for a grenade that hits nothing. Start runs once per
        // instance, and on the first throw it runs after Set and FlyToTheTarget.
        Invoke("DestroyByTime", 5f);
    }

    public void Set() {
        // CancelInvoke stops every pending Invoke on this component, including timers left over
        // from the previous flight.
        CancelInvoke();
        destroyed = false;
        if (meshRenderer != null) {
            meshRenderer.enabled = true;
        }
    }

    public virtual void CreateCollidableMask() {
        collidableMask = LayerMask.GetMask(
                    "BulletWall",
                    "Shootable",
                    "SoldierBody",
                    "CivilianBody"
                );
    }

    public void FlyToTheTarget(Vector3 targetPosition, int power) {
        this.power = power;
        rb.velocity = BallisticVel(targetPosition, 30);

    }

    /// <summary>
    /// Returns a launch velocity at the given elevation in degrees that reaches the target under
    /// Physics.gravity, with no drag. Example: with the target 20 units away on the same height and
    /// 30 degrees, dist stays 20 and vel = sqrt(20 * 9.81 / sin 60°) ≈ 15.05 along a direction
    /// rising at 30°. If the target lies on or above the angle's line, dist - h / tan a is zero or
    /// negative, and the result becomes infinite or NaN.
    /// </summary>
    Vector3 BallisticVel(Vector3 target, float angle) {
        Vector3 dir = target - transform.position;  // get target direction
        float h = dir.y;                            // get height difference
        dir.y = 0;                                  // retain only the horizontal difference
        float dist = dir.magnitude;                 // get horizontal distance
        float a = angle * Mathf.Deg2Rad;            // convert angle to radians
        dir.y = dist * Mathf.Tan(a);                // set dir to the elevation angle
        // The level range of the same speed: d * d / (d - h / tan a), positive for any drop.
        dist = dist * dist / (dist - h / Mathf.Tan(a));

        // calculate velocity
        float vel = Mathf.Sqrt(dist * Physics.gravity.magnitude / Mathf.Sin(2 * a));
        return vel * dir.normalized;
    }

    public virtual void OnTriggerEnter(Collider other) {
        if (!destroyed && other.gameObject != null) {
            CheckHit(other.gameObject);
        }
    }

    public virtual void CheckHit(GameObject other) {
        // DestroyThisGrenade sets destroyed before the blast runs, so further trigger contacts
        // during this flight are ignored.
        if (!destroyed && Util.IsInLayer(other.gameObject, collidableMask)) {
            DestroyThisGrenade();
            cameraShake.StartShake(ShakeSize.MEDIUM);

          
             ExplodeArroundObject(other);
        }
    }

    /// <summary>
    /// The directly hit object is damaged even if it says explosions cannot destroy it. Only its
    /// first HitBehavior is used, and it is listed by its own game object. Objects in the sphere
    /// are listed by GetAttahcedGameObject, so a body with several colliders or components is
    /// damaged once per blast. Every call passes Vector3.zero as the hit position and true for the
    /// explosive flag.
    /// </summary>
    private void ExplodeArroundObject(GameObject hitObject) {
        gotHitByThisExplodeObjectList.Clear();
        HitBehavior hit = hitObject.GetComponent<HitBehavior>();
        if (hit != null) {
            gotHitByThisExplodeObjectList.Add(hitObject);
            hit.GotHit(this.power, Vector3.zero, true);
        }
        Collider[] cols = Physics.OverlapSphere(gameObject.transform.position, EXPLOSION_RADIOUS);
        foreach (Collider col in cols) {
            HitBehavior[] hits = col.GetComponents<HitBehavior>();
            foreach (HitBehavior h in hits) {
                if (h.isDestroyableByExplosion() && !gotHitByThisExplodeObjectList.Contains(h.GetAttahcedGameObject())){
                    gotHitByThisExplodeObjectList.Add(h.GetAttahcedGameObject());
                    h.GotHit(this.power, Vector3.zero, true);
                }
            }
        }

    }

    protected void DestroyThisGrenade() {
        if (!destroyed) {
            destroyed = true;
            if (meshRenderer != null) {
                meshRenderer.enabled = false;
            }

            InstantiateExplosionParticle();
            // The grenade object stays active but invisible for the particle's 2 s, and the
            // destroyed flag keeps it from exploding again.
            Invoke("HideThisGrenade", EXPLOSION_PARTICLE_DURATION);
        }
    }

    private void HideThisGrenade() {
        CancelInvoke();
        gameObject.SetActive(false);
    }

    private void InstantiateExplosionParticle() {
        explosionAudioSource.Play();
        if (explosionPs == null) {
            Debug.Log("00000000000000 Instantiate Grenade Explosion");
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
    /// A grenade that times out without a hit disappears with no explosion or damage.
    /// </summary>
    private void DestroyByTime() {
        if (!destroyed) {
            destroyed = true;
            HideThisGrenade();
        }
    }
}
