/*
 * Jitters the object endlessly. Each Move tweens a vector from zero to a random x/y offset over a
 * random duration and translates by the current value on every update. On completion it starts
 * another Move.
 */
using UnityEngine;

public class MoveRandomObject : MonoBehaviour
{
    public float minMovement = -0.01f;
    public float maxMovement = 0.01f;
    public float durationMin = 0.01f;
    public float durationMax = 0.02f;

    void Start()
    {
        Move();
    }

    void Move()
    {
        float duration = Random.Range(durationMin, durationMax);
        Vector3 randomTarget = Vector3.zero;
        randomTarget.x = Random.Range(minMovement, maxMovement);
        randomTarget.y = Random.Range(minMovement, maxMovement);
        randomTarget.z = this.transform.position.z;
        LeanTween.value(this.gameObject, Vector3.zero, randomTarget, duration).setOnUpdate((Vector3 value) =>
        {
            Debug.Log("val " + value);
            this.transform.Translate(value.x, value.y, 0);
        }).setOnComplete(Move);     
    }
}
