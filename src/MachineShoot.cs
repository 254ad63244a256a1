/*
 * Runs a machine's shooting sessions. A session starts every weapon with OnWeaponShootEnd as its
 * callback and counts the weapons down. Two seconds after the last one finishes, it sends
 * OnEndShootingSessionMessage to this object. StopFire and death cancel pending ends and stop
 * shooting.
 */
using System.Collections.Generic;
using UnityEngine;

public class MachineShoot : MonoBehaviour
{
    private bool canShoot;
    public List<MachineWeapon> machineWeaponList = new List<MachineWeapon>();

    private int shootStartedWeaponCount;
    private bool shootSessionEnd;
    
    

    public void Set ()
    {
        CancelInvoke();
	
        foreach(MachineWeapon weapon in machineWeaponList)
        {
            weapon.Set();
        }
    }

    private void OnMachineDeadMessage()
    {
        CancelInvoke();
        canShoot = false;
    }

    protected void OnEnterShootingAreaMessage()
    {
        canShoot = true;
    }

    public void StartShootingSession()
    {
        canShoot = true;
        OnStartShootingSessionMessage();
    }

    protected void OnStartShootingSessionMessage()
    {
        if (canShoot)
        {
            shootSessionEnd = false;
            // The count starts at the number of weapons; each weapon's end callback takes one off.
            shootStartedWeaponCount = machineWeaponList.Count;

            foreach (MachineWeapon weapon in machineWeaponList)
            {
                weapon.StartShoot(OnWeaponShootEnd);
            }
        }
        else
        {
            // When shooting is off, the session still ends after 2 seconds, so the end message
            // still follows.
            Invoke("EndShootingSession", 2);
        }
    }


    private void OnExitShootingAreaMessage()
    {
        StopFire();
    }

    public void StopFire()
    {
        canShoot = false;
        CancelInvoke();

        foreach (MachineWeapon weapon in machineWeaponList)
        {
            weapon.StopFire();
        }
    }

    void OnWeaponShootEnd()
    {
        // Late callbacks after the session has ended are ignored.
        if (shootSessionEnd) return;

        shootStartedWeaponCount--;
      
       if(shootStartedWeaponCount <= 0)
        {
            shootSessionEnd = true;
            Invoke("EndShootingSession", 2);
        }
    }

    private void EndShootingSession()
    {
        
        // No message is sent while the object is inactive.
        if(gameObject.activeSelf)
            gameObject.SendMessage(MessageDefine.OnEndShootingSessionMessage);
    }
    
    public void OnGameEndMessage()
    {
        canShoot = false;
    }
}
