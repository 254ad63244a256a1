/*
 * Keeps one static instance that holds the ground height; any later copy destroys its whole
 * GameObject in Awake.
 */
using UnityEngine;

public class Environment : MonoBehaviour {
    public static Environment instance;

    public float groundPositionY;

    void Awake() {
        if (instance == null) {
            instance = this;
        }
        else if (instance != this) {
            Destroy(this.gameObject);
        }
    }
}
