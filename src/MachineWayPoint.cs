/*
 * Holds per-waypoint settings: shooting-area flag, speed and rotation.
 */
using UnityEngine;

public class MachineWayPoint : MonoBehaviour {
	public bool shootingArea = false;
	public float speed;
	public Vector3 rotation;
}
