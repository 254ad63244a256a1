/*
 * Billboard that each frame turns this object to match the main camera's forward and up
 * directions. The camera is found once in Start.
 */
using UnityEngine;

public class FaceCamera : MonoBehaviour {
	private Camera mainCamera;

	void Start() {
		if (this.mainCamera == null) {
			this.mainCamera = Camera.main;
		}
	}

	void Update() {
		transform.LookAt(transform.position + this.mainCamera.transform.rotation * Vector3.forward, this.mainCamera.transform.rotation * Vector3.up);
	}
}
