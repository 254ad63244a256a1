/*
 * Removes the button at startup once the ticket purchase is already saved.
 */
using UnityEngine;

public class NoAdsButton : MonoBehaviour {
	// Use this for initialization
	void Awake() 
    {
        if( PrefUtil.GetInstance().HasPurchasedChallengeTheBossTicket() ) {
            Destroy(gameObject);
        }
	}
}
