/*
 * Removes the restore button on Android, or once the ticket purchase is already saved.
 */
using UnityEngine;

public class RestoreButton : MonoBehaviour {
	// Use this for initialization
	void Awake() 
    {
        if( Application.platform == RuntimePlatform.Android || PrefUtil.GetInstance().HasPurchasedChallengeTheBossTicket() ) {
            Destroy(gameObject);
        }
	}
}
