/*
 * Destroys its own GameObject on Awake, so it never takes part in play.
 */
using UnityEngine;

public class MockObject : MonoBehaviour {

    void Awake()
    {
        Destroy(this.gameObject);
    }
}
