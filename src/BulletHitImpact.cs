/*
 * Shows a hit-impact particle at the hit point when the hit is not explosive. The particle system
 * is taken once from the scene's PlayerShoot and reused for every later hit. Explosive hits do
 * nothing here, and the object reports that explosions cannot destroy it, so blasts skip it when
 * they sweep their radius.
 */
using UnityEngine;

[RequireComponent(typeof(BoxCollider))]
public class BulletHitImpact : HitBehavior {

    private PlayerShoot playerShoot;
    private ParticleSystem ps;

    void Awake() {
        this.playerShoot = FindObjectOfType<PlayerShoot>();
    }

    public override void GotHit(int damage, Vector3 hitPosition, bool hitByRPG) {
        if (!hitByRPG) { // shoot hit impact animation
            if (ps == null) {
                ps = playerShoot.GetHitImpactParticle();
            }
            ps.gameObject.SetActive(true);

            ps.transform.position = hitPosition;
            // Stop before Play restarts the effect from its beginning, even if the previous impact
            // is still playing.
            ps.Stop();
            ps.Play();
        }
    }

    public override bool isDestroyableByExplosion() {
        return false;
    }
}
