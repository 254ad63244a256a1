/*
 * Fills an Image from 0 to 1 over a set time and runs a callback once it is full. Call SetDuration
 * before StartProgress, since fill is elapsed time divided by duration. For example, with a
 * duration of 2, the fill is 0.25 after 0.5 seconds.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(Image))]
public class ProgressImage : MonoBehaviour
{
    private float           duration;
    private float           accTime;
    private bool            started;
    private Image           image;
    private Action          finishCallBack;
    // Use this for initialization
    void Awake()
    {
        image   = GetComponent<Image>();
    }

    public void SetDuration(float time)
    {
        duration    = time;
    }

    public void StartProgress(Action callback)
    {
        finishCallBack  = callback;
        accTime         = 0;
        image.fillAmount = 0f;
        started         = true;
    }

    // Update is called once per frame
    void Update()
    {
        if( started ) {
            accTime += Time.deltaTime;
            // Can pass 1 on the last frame; Image.fillAmount clamps to the 0–1 range.
            float   fillAmount  = accTime / duration;

            image.fillAmount    = fillAmount;

            if( fillAmount >= 1 ) {
                // Cleared before the callback, so the callback can call StartProgress again.
                started = false;

                if( finishCallBack != null ) {
                    finishCallBack();
                }
            }
        }
    }
}
