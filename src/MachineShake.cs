/*
 * Jitters the object's position for a short time. Each frame adds a random offset scaled by a
 * shake amount that decays by 0.5 per second, so SHAKE_AMOUNT 0.5 lasts one second.
 */
using UnityEngine;

public class MachineShake : MonoBehaviour
{
    public float SHAKE_AMOUNT = 0.5f;
    private float currentShakeAmount;

    private Vector3 tempVec;

    private float yUpShakeFactor = 1;
	
	void Update ()
    {
        if(currentShakeAmount > 0)
        {
            tempVec.Set(Random.Range(-currentShakeAmount, currentShakeAmount), Random.Range(-currentShakeAmount, currentShakeAmount / yUpShakeFactor), 0);
            // The offsets add up rather than being undone.
            transform.position += tempVec;
            currentShakeAmount -= 0.5f * Time.deltaTime;
        }
    }

    public void StartShake()
    {
        currentShakeAmount = SHAKE_AMOUNT;
        yUpShakeFactor = 1;
    }

    public void StartShakeWithLimitUpMovement()
    {
        currentShakeAmount = SHAKE_AMOUNT;
        // Upward moves are capped at a third of the amount.
        yUpShakeFactor = 3;
    }
    
}
