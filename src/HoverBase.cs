/*
 * Turns the BoxCollider on this object on or off.
 */
using UnityEngine;

public class HoverBase : MonoBehaviour {

	public void EnableCollider(bool enable)
    {
        GetComponent<BoxCollider>().enabled = enable;
    }
}
