/*
 * Counts a balance label up to a new amount in steps of 100, once every ANIM_INTERVAL seconds.
 * Each step plays the coin sound and pulses the coin image.
 */
using UnityEngine;
using UnityEngine.UI;

public class StarCoinChargeAnimation : MonoBehaviour 
{
    public Text         starCoinAmountText;
    public ImagePumpingScaleAnimation starCoinImageAnimation;
    public AudioSource  coinAudio;

    private float       animTimer;
    private int         chargeToAmount;
    private bool        animStarted;
    private int         currentStarCoin;

    private float   ANIM_INTERVAL   = 0.1f;
    private int     INCREAE_AMOUNT  = 100;
	// Use this for initialization
	void Start () 
    {
	
	}
	
	// Update is called once per frame
	void Update () 
    {
	    if( animStarted ) {
            if( animTimer <= 0 ) {
                coinAudio.Play();

                animTimer   = ANIM_INTERVAL;
                currentStarCoin += INCREAE_AMOUNT;
                starCoinAmountText.text = currentStarCoin.ToString();

                starCoinImageAnimation.AnimateOnce(ANIM_INTERVAL, 1.1f);

                // The last step can pass the target, so the text is snapped to it. For example,
                // 250 to 420 shows 350, then 450, which is replaced by 420.
                if( currentStarCoin >= chargeToAmount ) {
                    animStarted = false;
                    starCoinAmountText.text     = chargeToAmount.ToString();
                }
            }

            animTimer   -= Time.deltaTime;
        }
	}

    public void StartChargeAnimation(int fromStarCoin, int toStarCoin)
    {
        Debug.Log("anim " + fromStarCoin + " to " + toStarCoin);

        // animTimer is not reset here, so the first step comes once any time left over from the
        // previous run has counted down.
        currentStarCoin = fromStarCoin;
        chargeToAmount  = toStarCoin;

        animStarted     = true;
    }
}
