/*
 * Pushes a Rigidbody upward while a downward ray finds ground within hoverHeight, pushing harder
 * the closer the ground is. Example: hoverHeight 2 and a hit at 0.5 give 0.75 times a random 40–65
 * acceleration, which ignores mass.
 */
using UnityEngine;

[RequireComponent (typeof (Rigidbody))] 
public class FloatingObject : MonoBehaviour {

	public float hoverHeight;
	public float minHoverForce = 40.0f;
	public float maxHoverForce = 65.0f;
	Rigidbody rb;
	Ray	ray = new Ray ();

	void Awake () {
		rb = GetComponent <Rigidbody>();
	}

	void FixedUpdate () {
		ray.origin = transform.position;
		ray.direction = -transform.up;

		RaycastHit hit;

		if (Physics.Raycast (ray, out hit, hoverHeight)) {
			float proportionalHeight = (hoverHeight - hit.distance) / hoverHeight;

			Vector3 appliedHoverForce = Vector3.up * proportionalHeight * Random.Range (minHoverForce, maxHoverForce);
			rb.AddForce (appliedHoverForce, ForceMode.Acceleration);
		}
	}
}
