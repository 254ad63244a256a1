using UnityEngine;

public class LoopRotate : MonoBehaviour {

    public Vector3 rotation;

    // Update is called once per frame
    void Update () {
        // Each axis of rotation is in degrees per second.
        this.transform.Rotate(rotation * Time.deltaTime);
    }
}
