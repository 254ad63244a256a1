/*
 * Bobs the object forever by tweening its local y, with in-out easing, alternately toward
 * upperLocalY and lowerLocalY, each call chaining the other on completion.
 */
using UnityEngine;

public class MoveUpDownObject : MonoBehaviour
{
    public float lowerLocalY;
    public float upperLocalY;
    public float durationMin;
    public float durationMax;

    void Start()
    {
        MoveUp();
    }

    void MoveUp()
    {
        float duration = Random.Range(durationMin, durationMax);
        // Each target is 70–100% of its limit; with upperLocalY 2 it lands between 1.4 and 2.
        float moveYOffset = upperLocalY * Random.Range(0.7f, 1.0f);
        LeanTween.moveLocalY(this.gameObject, moveYOffset, duration).setEase(LeanTweenType.easeInOutQuad).setOnComplete(MoveDown);
    }

    void MoveDown()
    {
        float duration = Random.Range(durationMin, durationMax);
        float moveYOffset = lowerLocalY * Random.Range(0.7f, 1.0f);
        LeanTween.moveLocalY(this.gameObject, moveYOffset, duration).setEase(LeanTweenType.easeInOutQuad).setOnComplete(MoveUp);
    }
}
