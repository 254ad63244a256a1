/*
 * Fires rockets from a pool. Fire takes the first inactive pooled rocket, or instantiates and
 * pools a new one when all are active. It then places the rocket at the launcher's transform,
 * resets it with Reuse, sets its speed if positive and launches it. Rockets deactivate themselves
 * when done, which makes them available to the pool again.
 */
using System.Collections.Generic;
using UnityEngine;

public class RocketFire : MonoBehaviour{

    public GameObject rocketPrefab;

    List<GameObject> rocketObjectPool = new List<GameObject>();

    public RocketHead Fire(Transform originalTransform, Vector3 targetPosition, bool didHitTarget, int power, float flyingSpeed) {
        return Fire(originalTransform, targetPosition, didHitTarget, power, flyingSpeed, false);
    }

    public RocketHead Fire(Transform originalTransform, Vector3 targetPosition, bool didHitTarget, int power, float flyingSpeed, bool flyAtLowerPosition) {
 
        GameObject rocketObject = GetRocketObject(originalTransform);
        rocketObject.gameObject.SetActive(true);
        rocketObject.transform.position = originalTransform.position;
        rocketObject.transform.rotation = originalTransform.rotation;
        
        if (rocketObject != null) {
            RocketHead head = rocketObject.GetComponent<RocketHead>();
            head.Reuse();
            // A speed of 0 or less keeps the rocket's current speed: 70 from Awake, or the last
            // speed set on that pooled object.
            if (flyingSpeed > 0f) {
                head.SetFlyingSpeed(flyingSpeed);
            }
            head.FireToTheTarget(targetPosition, didHitTarget, power, flyAtLowerPosition);
            return head;
        }
        return null;
    }

    private GameObject GetRocketObject(Transform originalTransform) {
        GameObject rocketObject = null;
        // Example: if three rockets are pooled and the first two are still flying, the third is
        // returned. If all three are active, a fourth is created and added.
        for (int i=0; i< rocketObjectPool.Count; i++) {
            rocketObject = rocketObjectPool[i];
            if (!rocketObject.activeSelf) {
                return rocketObject;
            }
        }
        Debug.Log("88888888888888 _____________ Instantiate RpgRocket");
        rocketObject = GameObject.Instantiate(rocketPrefab, originalTransform.position, originalTransform.rotation);
        rocketObjectPool.Add(rocketObject);
        return rocketObject;
    }


}
