/*
 * Base pickup behaviour whose virtual hooks do nothing by default: OnPickupHit returns true, and
 * the count and point checks return false.
 */
using UnityEngine;

public class PickupAction : MonoBehaviour
{
    public virtual void OnSpawnStarted()
    {
    }

    public virtual bool MaxCountPickedUp()
    {
        return false;
    }

    public virtual bool OnPickupHit()
    {
        return true;
    }

    public virtual bool HasEnoughPickupPoint(int point)
    {
        return false;
    }

    public virtual bool ConsumePickupPoint(int point)
    {
        return false;
    }

    public virtual void Reset()
    {
    }
}
