/*
 * Snapshot used to put a machine back: position, local Euler rotation, health, route and waypoint
 * index. The three-value constructor marks it restored but leaves the route null, which
 * MachinePatrolMovement.Set treats as a fresh start.
 */
using UnityEngine;

public class RestoreMachineInfo
{
    public bool restored;
    public int restoreWaypointIndex;
    public MachineWayPoint[] restoreWayPoints;
    public int restoreHealth;
    public Vector3 restorePosition = Vector3.zero;
    public Vector3 restoreRotation = Vector3.zero;

    public RestoreMachineInfo()
    {
        restorePosition = Vector3.zero;
        restoreWaypointIndex = 0;
        restoreHealth = 0;
    }

    public RestoreMachineInfo(Vector3 pos, Vector3 rot, int health)
    {
        restored = true;
        restorePosition = pos;
        restoreRotation = rot;
        restoreHealth = health;
    }

    public void SetWayPointIndex(int pointIndex)
    {
        restoreWaypointIndex = pointIndex;
    }
}
