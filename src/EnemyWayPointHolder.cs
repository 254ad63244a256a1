/*
 * Collects its child waypoints, in hierarchy order, as one path. The last waypoint is made a shoot
 * point unless it is a hide point, and then the holder deactivates itself.
 */
using UnityEngine;

[System.Serializable]
public class EnemyWayPointHolder : MonoBehaviour
{

    [HideInInspector]
    public EnemyWayPoint[] wayPoints;

    void Awake()
    {
        wayPoints = GetComponentsInChildren<EnemyWayPoint>();

        if (wayPoints.Length >= 1)
        {
            EnemyWayPoint lastWayPoint = wayPoints[wayPoints.Length - 1];

            if (!lastWayPoint.hide)
            {
                lastWayPoint.shoot = true;
            }
        }

        gameObject.SetActive(false);
    }
}
