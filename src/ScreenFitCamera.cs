/*
 * Forces the camera to a fixed 1.8 aspect ratio, also in the editor.
 */
using UnityEngine;


[ExecuteInEditMode]
public class ScreenFitCamera : MonoBehaviour {
    private float targetAspect = 1.8f;

    void Start() {
        Camera camera = GetComponent<Camera>();
        camera.aspect = targetAspect;
    }
}
