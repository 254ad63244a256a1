/*
 * Scales this object up and back down as visual feedback, in two modes. AnimateOnce pumps to ratio
 * times the original scale, restores it after half the duration, and then ignores further calls
 * for another 0.1 s. StartAutoAnimation toggles between pumped and original every 0.03 s until
 * StopAutoAnimation. Starting either mode clears the other mode's flag, and Update serves the
 * one-shot mode first.
 */
using UnityEngine;

public class ImagePumpingScaleAnimation : MonoBehaviour {
    public float originalScaleX = 1f;
    public float originalScaleY = 1f;
    public float originalScaleZ = 1f;
    private float AUTO_ANIM_TIMER = 0.03f;
    private float PREVENT_TOO_FAST_CALL_ANIMATION = 0.1f;

    private float halfDuration;
    private bool sizeToogleFlag = false;

    private float animTimer = 0.0f;
    private float canAnimateAgainTimer = 0.0f;
    private bool animStarted = false;
    private bool autoAnimStarted = false;
    //for auto-animation
    private bool pumpingSizeUp = false;
    private float pumpingScaleX;
    private float pumpingScaleY;
    private float pumpingScaleZ;

    // Update is called once per frame
    void Update () {
        if (animStarted)
        {
            if (animTimer <= 0.0f)
            {
                // Equality holds only on the first frame after animTimer runs out, because the
                // cooldown is decremented right after, so the scale is restored exactly once.
                if(canAnimateAgainTimer == PREVENT_TOO_FAST_CALL_ANIMATION)
                    gameObject.transform.localScale = new Vector3(originalScaleX, originalScaleY, originalScaleZ);

                canAnimateAgainTimer -= Time.deltaTime;
                if(canAnimateAgainTimer <= 0.0f)
                    animStarted = false;
            }
            animTimer -= Time.deltaTime;
        }
        else if (autoAnimStarted)
        {
            if (animTimer <= 0.0f)
            {
                // Alternates each tick: pumped, original, pumped, and so on, starting pumped.
                if (pumpingSizeUp)
                {
                    gameObject.transform.localScale = new Vector3(pumpingScaleX, pumpingScaleY, pumpingScaleZ);
                    pumpingSizeUp = false;
                }
                else
                {
                    gameObject.transform.localScale = new Vector3(originalScaleX, originalScaleY, originalScaleZ);
                    pumpingSizeUp = true;
                }
                animTimer = AUTO_ANIM_TIMER;
            }
            animTimer -= Time.deltaTime;
        }
    }

    public void AnimateOnce(float duration, float pumpingSizeRatio)
    {
        if (animStarted)
            return;

        autoAnimStarted = false;
        pumpingScaleX = originalScaleX * pumpingSizeRatio;
        pumpingScaleY = originalScaleY * pumpingSizeRatio;
        pumpingScaleZ = originalScaleZ * pumpingSizeRatio;

        // Example: duration 0.4 keeps the object pumped for 0.2 s, then a 0.1 s cooldown follows,
        // so a new AnimateOnce is accepted after about 0.3 s.
        animTimer = duration / 2.0f;
        canAnimateAgainTimer = PREVENT_TOO_FAST_CALL_ANIMATION;

        gameObject.transform.localScale = new Vector3(pumpingScaleX, pumpingScaleY, pumpingScaleZ);

        animStarted = true;
    }

    public void StartAutoAnimation(float pumpingSizeRatio)
    {
        // Repeated starts while running are ignored, so a new ratio is not applied.
        if (autoAnimStarted)
            return;

        animStarted = false;
        pumpingScaleX = originalScaleX * pumpingSizeRatio;
        pumpingScaleY = originalScaleY * pumpingSizeRatio;
        pumpingScaleZ = originalScaleZ * pumpingSizeRatio;
        
        animTimer = AUTO_ANIM_TIMER;
        
        pumpingSizeUp = true;
        autoAnimStarted = true;
    }

    public void StopAutoAnimation()
    {
        if (autoAnimStarted)
            gameObject.transform.localScale = new Vector3(originalScaleX, originalScaleY, originalScaleZ);
        autoAnimStarted = false;
    }
}
