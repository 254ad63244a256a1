/*
 * Slides the object 0.2 units along local negative x every frame, unscaled by time; once its x
 * drops below outofScreenPosition it spawns spawnPrefab at spawnPosition and destroys itself.
 */
using UnityEngine;

public class InfinteFlowingObject : MonoBehaviour {

    public GameObject spawnPrefab;
    public float outofScreenPosition;
    public Vector3 spawnPosition;

	// Update is called once per frame
	void Update () {
        this.transform.Translate(-0.2f, 0, 0);

        if (spawnPrefab != null)
        {
            if (this.transform.position.x < outofScreenPosition)
            {
                Instantiate(spawnPrefab, spawnPosition, Quaternion.identity);
                Destroy(this.gameObject);
            }
        }
    }
}
