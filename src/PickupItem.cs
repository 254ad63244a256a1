/*
 * A pooled pickup shows a spinning effect while it waits. When hit, it switches to a pickup
 * effect, plays its sound and reports the hit to its PickupManager. The manager gives it a spawn
 * index and calls Set on each spawn. The pickup hides after a random timeout, or one second after
 * a hit, and hands the freed index back so the manager can queue another spawn.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class PickupItem : HitBehavior {

    public GameObject spinParticle;
    public GameObject pickupParticle;
    public AudioSource audioSouce;
   
    public float MIN_VISIBLE_DURATION = 5.0f;
    public float MAX_VISIBLE_DURATION = 8.0f;

    private PickupManager pickupManager;
    private bool onceHit;
    private  bool isDestroyed;
    private int occupiedIndex;

    public override void GotHit(int damage, Vector3 hitPosition, bool hitByRPG = false)
    {
        // Blocks repeat hits during the one-second delay before SetDeactive runs.
        if (!onceHit)
        {
            onceHit = true;

            isDestroyed = true;

            spinParticle.SetActive(false);
            
            pickupParticle.SetActive(true);

            if (audioSouce != null)
            {
                audioSouce.Play();
            }

            pickupManager.OnPickupHit(occupiedIndex);

            Invoke("SetDeactive", 1.0f);
        }
    }

    public void SetOccupiedIndex(int index)
    {
        occupiedIndex = index;
    }

    public int GetOccupiedIndex()
    {
        return occupiedIndex;
    }

    void SetDeactive()
    {
        onceHit = false;
        // Guarded so that a later call on an already inactive object does not report the index to
        // the manager a second time.
        if (gameObject.activeSelf)
        {
            gameObject.SetActive(false);
            pickupManager.OnPickupDisAppear(occupiedIndex);
        }       
    }

    public void SetPickupManager(PickupManager manager)
    {
        pickupManager = manager;
    }

    public void Set()
    {
        // Cancels timers left over from this object's previous use in the pool.
        CancelInvoke();
        onceHit = false;
        isDestroyed = false;
        spinParticle.SetActive(true);
        pickupParticle.SetActive(false);
        float time = UnityEngine.Random.Range(MIN_VISIBLE_DURATION, MAX_VISIBLE_DURATION);
        Invoke("HideByTime", time);
    }

    void HideByTime()
    {
        // A pickup that was hit is hidden by the one-second timer from GotHit, so this timeout
        // does nothing for it.
        if (isDestroyed == false)
        {
            SetDeactive();
        }
    }

    public void Remove()
    {
        SetDeactive();
    }

    public override bool isDestroyableByExplosion()
    {
        return false;
    }
}
