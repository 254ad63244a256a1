/*
 * Base for machine weapons: Awake, Fire, Update and StopFire are empty hooks that subclasses
 * override, and a subclass sets weaponType in its Awake.
 */
using UnityEngine;

public class MachineFire : MonoBehaviour
{
    public AudioSource loadSound;

    protected WeaponType weaponType;

    public virtual void Awake()
    {
       
    }

    public virtual void Fire(Vector3 targetPosition, int power, System.Action finishFireCallback)
    {
       
    }

    public virtual void Update()
    {
       
    }

    public virtual void PlayLoadSound()
    {
        // Does nothing when no load sound is assigned.
        if (loadSound != null) loadSound.PlayOneShot(loadSound.clip);
    }

    public virtual void StopFire()
    {

    }

    public WeaponType GetWeaponType()
    {
        return weaponType;
    }
}
