/*
 * Gathers its child waypoints in Awake, then deactivates itself; GetWayPoints returns that array.
 */
using UnityEngine;

public class MachineWayPointHolder : MonoBehaviour {
	MachineWayPoint[] wayPoints;
	
	void Awake(){
		wayPoints = GetComponentsInChildren<MachineWayPoint>();
		gameObject.SetActive(false);
	}
	
	public MachineWayPoint[] GetWayPoints(){
		return wayPoints;
	}
}
