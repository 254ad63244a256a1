/*
 * Inspector-set data for one enemy spawn point: its parent transform, the possible move paths, and
 * flags that limit behaviour and weapons.
 */
using UnityEngine;

public class EnemySpawnInfo : MonoBehaviour {
    public Transform transformParent;
    public EnemyWayPointHolder[] movePathList;
    public bool crouchableWithoutPath;
    public bool noRpg;
    public bool fallFromParachute;
    public bool noGernade;
    public bool cyborgPositon;

    // 20180216 heavy는 줌으로만 때린다
    public bool onlyGotHitByZoom;
}
