/*
 * Throws a single grenade object. It is instantiated from the prefab on the first throw; on later
 * throws it is reactivated and moved to the start transform, even if the previous throw is still
 * in flight.
 */
using UnityEngine;

public class GrenadeThrow : MonoBehaviour {
  
    public GameObject grenadePrefab;

    public GameObject grenadeObject;

    public void Throw(Transform startTransform, Vector3 targetPosition, int power) {
        if (grenadeObject == null) {
            Debug.Log("999999999999999 _____________ Instantiate Grenade");
            grenadeObject = GameObject.Instantiate(grenadePrefab, startTransform.position, startTransform.rotation);
        } else {
            grenadeObject.SetActive(true);
            grenadeObject.transform.position = startTransform.position;
            grenadeObject.transform.rotation = startTransform.rotation;
        }

        Grenade grenade = grenadeObject.GetComponent<Grenade>();
        if (grenade != null) {
            // Set runs first so the visible mesh, the cleared destroyed flag and the cancelled
            // timers apply to the new flight before its velocity is set.
            grenade.Set();
            grenade.FlyToTheTarget(targetPosition, power);
        }
    }
}
