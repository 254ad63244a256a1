using System;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// One line of the end screen's bonus list: shows a record and its points, counting the points up
/// when asked, then calls onComplete once.
/// </summary>
public class BonusTextWithAnimation : MonoBehaviour {
    public Text recordText;
    public Text pointText;

    public Action onComplete;

    private float ANIM_INTERVAL = 0.05f;
    /// <summary>
    /// A count-up takes at most this many steps, so it lasts at most one second whatever the gap.
    /// </summary>
    private int MAX_ANIM_STEP_COUNT = 20;

    private bool animStarted;
    private float animTimer;
    private int currentPoint;
    private int toPoint;
    private int stepAmount;

    void Update() {
        if (animStarted) {
            animTimer -= Time.deltaTime;
            if (animTimer <= 0) {
                animTimer = ANIM_INTERVAL;
                currentPoint += stepAmount;
                // The last step can pass the target, so the exact target is written at the end.
                if (currentPoint >= toPoint) {
                    currentPoint = toPoint;
                    animStarted = false;
                }
                pointText.text = currentPoint.ToString();
                if (!animStarted) {
                    Complete();
                }
            }
        }
    }

    public void Show(string record, int point) {
        Show(record, point, point, false);
    }

    /// <summary>
    /// With countUp the points count up from from to to, one step every 0.05 s; otherwise to is
    /// shown at once. onComplete is called when the final value is shown.
    /// </summary>
    public void Show(string record, int from, int to, bool countUp) {
        gameObject.SetActive(true);
        if (recordText != null) {
            recordText.text = record;
        }

        if (countUp && to > from) {
            currentPoint = from;
            toPoint = to;
            // Example: 100 to 140 steps by 2; 100 to 105 steps by 1.
            stepAmount = (to - from + MAX_ANIM_STEP_COUNT - 1) / MAX_ANIM_STEP_COUNT;
            animTimer = ANIM_INTERVAL;
            pointText.text = from.ToString();
            animStarted = true;
        } else {
            animStarted = false;
            pointText.text = to.ToString();
            Complete();
        }
    }

    void Complete() {
        if (onComplete != null) {
            onComplete();
        }
    }
}
