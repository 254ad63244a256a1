/*
 * Abstract base whose virtual defaults (one-second idle and loading times, 100 health, empty hit
 * and death effects) subclasses override; EnemyHealth and EnemyProgress read these values.
 */
using UnityEngine;

public abstract class EnemyBehavior : MonoBehaviour {
    public virtual float GetIdleTime() {
        return 1.0f;
    }

    public virtual float GetWeaponLoadingTime() {
        return 1.0f;
    }

    public virtual bool IsContinuouslyShootingEnemy() {
        return true;
    }

    public virtual void HitEffect(Vector3 hitPosition, bool hitByRPG, float remainHealthRatio, bool hitWeakPoint) {
    }

    public virtual void DieEffect() {
    }

    public virtual int GetBaseHealth() {
        return 100;
    }
}
