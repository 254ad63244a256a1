/*
 * Shakes the GameObject's transform by adding a random x/y offset each frame while a shake amount
 * decays over time. The start amount depends on the ShakeSize. A continuous shake starts again at
 * full strength each time the amount runs out, until StopShake is called. Nothing moves while time
 * is paused.
 */
using UnityEngine;

public class CameraShake : MonoBehaviour
{

    Vector3 screenShakeActive;
    float SHAKE_START_AMOUNT = 0.1f;
    float currentShakeAmount;
    /// <summary>
    /// The amount falls by 0.3 per second, so a SMALL shake (0.1) ends after about 0.33 s and a
    /// LARGE one (0.4) after about 1.33 s.
    /// </summary>
    float screenShakeDecay = 0.3f;
    bool continuous = false;
    bool shouldStopShaking;

    ShakeSize shakeSize;

    void Update()
    {

        if (Time.timeScale <= 0)
        {
            return;
        }

        if (currentShakeAmount > 0)
        {
            screenShakeActive.Set(Random.Range(-currentShakeAmount, currentShakeAmount), Random.Range(-currentShakeAmount, currentShakeAmount), 0);
            currentShakeAmount -= screenShakeDecay * Time.deltaTime;
            // The offset is added to the current position and never taken away, so the position
            // carries each frame's offset forward.
            transform.position += screenShakeActive;
        }
        else if (shouldStopShaking)
        {
            // Runs once, on the first frame after the amount reaches zero; a continuous shake then
            // starts again with the saved size.
            shouldStopShaking = false;
            currentShakeAmount = 0f;
            if (continuous)
            {
                ResumePreviousShake();
            }
        }

    }

    public void StartContinuousShake(ShakeSize shakeSize)
    {
        continuous = true;
        this.shakeSize = shakeSize;
        StartShake(shakeSize);
    }

    void ResumePreviousShake()
    {
        if (continuous)
        {
            StartShake(shakeSize);
        }
    }

    /// <summary>
    /// Sets SMALL to 0.1, MEDIUM to 0.2 and LARGE to 0.4; any other value leaves the current amount
    /// as it was.
    /// </summary>
    public void StartShake(ShakeSize shakeSize)
    {
        if (shakeSize == ShakeSize.SMALL)
        {
            currentShakeAmount = SHAKE_START_AMOUNT;
        }
        else if (shakeSize == ShakeSize.MEDIUM)
        {
            currentShakeAmount = SHAKE_START_AMOUNT * 2;
        }
        else if (shakeSize == ShakeSize.LARGE)
        {
            currentShakeAmount = SHAKE_START_AMOUNT * 4;
        }
        shouldStopShaking = true;
    }

    /// <summary>
    /// Clearing continuous stops ResumePreviousShake from starting the shake again when the pending
    /// stop runs.
    /// </summary>
    public void StopShake()
    {
        currentShakeAmount = 0f;
        continuous = false;
    }
}
