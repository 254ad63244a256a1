/*
 * Empty marker component; the spawner uses only its transform's position and scale as a spawn
 * point.
 */
using UnityEngine;

public class CivilianSpawnInfo : MonoBehaviour
{

}
