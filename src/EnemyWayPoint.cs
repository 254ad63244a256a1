/*
 * Inspector flags telling an enemy what to do at this waypoint.
 */
using UnityEngine;

public class EnemyWayPoint : MonoBehaviour
{

    public bool shoot;
    public bool crouchable;
    public bool jump;
    public bool teleport;
    public bool hide;
    public bool gernadeThrow;
}
