/*
 * Base for objects that react to bullet and explosion hits. Blasts use isDestroyableByExplosion to
 * filter targets and GetAttahcedGameObject to damage each object once.
 */
using UnityEngine;

public abstract class HitBehavior : MonoBehaviour {

    public virtual void GotHitWeakPoint(int damage, Vector3 hitPosition, bool explosive) {
    }

    public abstract void GotHit(int damage, Vector3 hitPosition, bool hitByRPG);

    public virtual bool isDestroyableByExplosion() {
        return true;
    }

    public virtual GameObject GetAttahcedGameObject() {
        return gameObject;
    }
}
