/*
 * A boss helicopter. Set reactivates its parent object, resets HelicopterMovement, starts the
 * hover sound and begins shooting sessions that repeat 2–4 s after each end-of-session message. On
 * death it stops the sound and lets the movement wobble for 1 s, then explodes and hides, and 0.5
 * s later reports the boss dead and deactivates the parent.
 */
using UnityEngine;

public class Helicopter : MachineBehavior 
{
    public AudioSource hoveringSound;

    public float SHOOTING_SESSION_MIN_INTERVAL = 2f;
	public float SHOOTING_SESSION_MAX_INTERVAL = 4f;

    private HelicopterMovement helicopterMovement;
    private MachineShake machineShake;

	public override void Awake()
	{
        base.Awake();
		
		// Assigned after base.Awake, so this 1800 replaces the MachineBehavior default of 200.
		BASE_HEALTH = 1800;

        helicopterMovement = GetComponent<HelicopterMovement>();
		machineShake = GetComponent<MachineShake>();
    }
	
	public override void Set(RestoreMachineInfo restoreInfo)
	{
        base.Set(restoreInfo);

        gameObject.transform.parent.gameObject.SetActive(true);

        helicopterMovement.Set();
		hoveringSound.Play();
		
        gameObject.SendMessage(MessageDefine.OnEnterShootingAreaMessage);
        StartShootingSession();
    }
	
    private void StartShootingSession()
	{
		gameObject.SendMessage(MessageDefine.OnStartShootingSessionMessage);
	}
	
    public override void HitEffect(Vector3 hitPosition, bool hitByRPG, float remainHealthRatio, bool hitWeakPoint)
    {
		if (hitByRPG)
		{
			// Only RPG hits shake the body; every hit still flashes the renderer and updates the
			// damage display.
			machineShake.StartShakeWithLimitUpMovement();
		}

        flashRenderer.Flash(1, true, hitWeakPoint);
        machineDamage.DisplayDamage(remainHealthRatio);
    }
	
    public override void DieEffect()
	{
		hoveringSound.Stop();
        helicopterMovement.StartDie();

        Invoke("ExplodeDelayed", 1f);
        
        BroadcastMessage(MessageDefine.OnMachineDeadMessage);
    }

    private void ExplodeDelayed()
    {
        helicopterMovement.StartExplode();

        Explode();
        ShakeCamera(ShakeSize.LARGE);

        Hide();

        Invoke("InvokeBossDead", 0.5f);
    }

    private void InvokeBossDead()
    {
        BossManager.instance.OnBossDead();
        gameObject.transform.parent.gameObject.SetActive(false);
    }

    private void OnEndShootingSessionMessage()
	{
		float nextShootingSessionDelay = Random.Range(SHOOTING_SESSION_MIN_INTERVAL, SHOOTING_SESSION_MAX_INTERVAL);
        Invoke("StartShootingSession", nextShootingSessionDelay);
    }

    public override void Hibernate()
    {
        // Stops any queued session restart, delayed explosion or boss-dead report before the base
        // class stops firing.
        CancelInvoke();

        base.Hibernate();
    }
}
