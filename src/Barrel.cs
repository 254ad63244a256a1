/*
 * Explosive barrel that blows up on its first hit. It plays particles and sound, hits every
 * HitBehavior within the radius with a full soldier's health of damage, hides its renderer, shakes
 * the camera and deactivates a second later. Reactivate restores it for reuse.
 */
using UnityEngine;

public class Barrel : HitBehavior {
    public AudioSource explosionSound;

    private ParticleSystem explosionParticle;
    private bool onceHit;

    private CameraShake cameraShake;

    private float BARREL_EXPLOSION_RADIOUS = 5f;

    void Awake() {
        explosionParticle = GetComponentInChildren<ParticleSystem>();
        this.cameraShake = FindObjectOfType<CameraShake>();
    }

    public override void GotHit(int damage, Vector3 hitPosition, bool hitByRPG) {
        // The flag makes later hits do nothing until Reactivate clears it, so a barrel explodes
        // once per round.
        if (!this.onceHit) {
            this.onceHit = true;

            explosionParticle.Play();
            explosionSound.Play();

            ExplodeArroundEnemy();

            // Hiding only the renderer keeps the child particles running during the one-second
            // delay before the object is deactivated.
            gameObject.GetComponent<Renderer>().enabled = false;

            this.cameraShake.StartShake(ShakeSize.MEDIUM);
            Invoke("Deactivate", 1f);
        }
    }

    void ExplodeArroundEnemy() {
        Collider[] colliders = Physics.OverlapSphere(transform.position, this.BARREL_EXPLOSION_RADIOUS);

        foreach (Collider nearyByObject in colliders) {
            HitBehavior enemy = nearyByObject.GetComponent<HitBehavior>();
            if (enemy != null) {
                // The barrel's own collider can be in range too, but onceHit is already set, so
                // that call returns without effect.
                enemy.GotHit(EnemySoldier.DEFAULT_HEALTH, Vector3.zero, false);
            }
        }
    }

    void Deactivate() {
        gameObject.SetActive(false);
    }

    public void Reactivate() {
        this.onceHit = false;
        gameObject.SetActive(true);
        gameObject.GetComponent<Renderer>().enabled = true;
    }
}
