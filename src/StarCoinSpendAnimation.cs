/*
 * Sends small coin images toward a target position every FLY_INTERVAL seconds until stopped, using
 * LeanTween for the movement.
 */
using UnityEngine;

public class StarCoinSpendAnimation : MonoBehaviour 
{
    public GameObject       starCoinImagePrefab;
    public Transform        starCoinContainer;

	private Vector3         starCoinFlyTargetPosition;
    private float           flyTimer;
    private float           FLY_INTERVAL    = 0.1f;
	private bool            starCoinFlyAnimationStarted;

	// Use this for initialization
	void Start () 
    {
	
	}
	
	// Update is called once per frame
	void Update () 
    {
	    if( starCoinFlyAnimationStarted ) 
        {
            if( flyTimer <= 0 ) 
            {
                flyTimer    = FLY_INTERVAL;
                FlyNewStarCoinToTargetPosition();
            }

            flyTimer    -= Time.deltaTime;
        }
	}

    public void StartSpendCoinAnimation(Vector3 targetPosition)
    {
        starCoinFlyTargetPosition     = targetPosition; 
        starCoinFlyAnimationStarted     = true;
    }

    public void StopSpendCoinAnimation()
    {
        starCoinFlyAnimationStarted     = false;
        // Stopping also resets this object's size to 50 by 50.
        GetComponent<RectTransform>().sizeDelta  = new Vector2(50, 50);
    }

	private void FlyNewStarCoinToTargetPosition()
    {
        // Each coin starts at this object's position, shrunk to 0.2 scale, and is placed under
        // starCoinContainer.
        GameObject      starCoin            = Instantiate(starCoinImagePrefab, transform.position, transform.rotation);
        RectTransform   starCoinRectTrans   = starCoin.GetComponent<RectTransform>();

        starCoinRectTrans.localScale        = new Vector3(0.2f, 0.2f, 0.2f);
        starCoin.transform.SetParent(starCoinContainer);
        LeanTween.move(starCoin, starCoinFlyTargetPosition, 0.2f);

        // Each coin is destroyed 0.1 seconds after spawning.
        Destroy(starCoin, 0.1f);
    }
}
