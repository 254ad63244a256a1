/*
 * Keeps one scene-wide instance holding the list of enemy paths; any later copy destroys its own
 * GameObject in Awake.
 */
using System.Collections.Generic;
using UnityEngine;


public class EnemyPathManager : MonoBehaviour {
    public static EnemyPathManager instance;

    public List<EnemyWayPointHolder> paths = new List<EnemyWayPointHolder>();

    void Awake() {
        if (instance == null) {
            instance = this;
        } else if (instance != this) {
            Destroy(gameObject);
        }
    }
}
