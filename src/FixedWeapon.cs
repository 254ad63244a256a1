/*
 * A stationary machine that fires in repeating sessions. Each session start is sent as messages to
 * this object, and when an end-of-session message comes back, the next session is scheduled 2–3 s
 * later unless the weapon is dead. Death stops firing, explodes 0.1 s later and deactivates the
 * object 0.5 s after that, and Hibernate cancels any pending restart.
 */
using UnityEngine;

public class FixedWeapon : MachineBehavior
{
	public float SHOOTING_SESSION_MIN_INTERVAL = 2f;
	public float SHOOTING_SESSION_MAX_INTERVAL = 3f;
	
	/// <summary>
	/// Inspector-set hit points, copied into BASE_HEALTH in Awake; the default is 140 * 10 = 1400.
	/// </summary>
	public int health = 140 * 10;

    private bool isDead;

    public override void Awake()
	{
		base.Awake();

        BASE_HEALTH = health;
    }

    public override void Start()
    {
        base.Start();

        StartShootingSession();

        isDead = false;

        Set(null);
    }

    public override void Set(RestoreMachineInfo restoreInfo)
    {
        base.Set(restoreInfo);

        isDead = false;

        StartShootingSession();
    }

    private void StartShootingSession()
	{
		gameObject.SendMessage(MessageDefine.OnEnterShootingAreaMessage);
		gameObject.SendMessage(MessageDefine.OnStartShootingSessionMessage);
	}

    public override void HitEffect(Vector3 hitPosition, bool hitByRPG, float remainHealthRatio, bool hitWeakPoint)
    {
        machineDamage.DisplayDamage(remainHealthRatio);

        if (!hitByRPG)
        {
            bulletHitImpact.GotHit(0, hitPosition, false);
        }
    }

    public override void DieEffect()
	{
        isDead = true;

        if (machineShoot)
        {
            machineShoot.StopFire();
        }
        // The explosion comes 0.1 s after death and deactivation at 0.6 s, since ExplodeDelayed
        // schedules Deactivate 0.5 s later.
        Invoke("ExplodeDelayed", 0.1f);

        BroadcastMessage(MessageDefine.OnMachineDeadMessage);
    }

    private void ExplodeDelayed()
	{
		Explode();
		ShakeCamera(ShakeSize.LARGE);
        Invoke("Deactivate", 0.5f);
    }

    private void Deactivate()
    {
        gameObject.SetActive(false);
    }

    private void OnEndShootingSessionMessage()
	{
        // The dead check stops a session that ends during the death sequence from queuing a new
        // one.
        if (!isDead)
        { 
		    float nextShootingSessionDelay = Random.Range(SHOOTING_SESSION_MIN_INTERVAL, SHOOTING_SESSION_MAX_INTERVAL);
            Invoke("StartShootingSession", nextShootingSessionDelay);
        }
    }

    public override void Hibernate()
    {
        // Cancels every Invoke on this component, including a queued StartShootingSession,
        // ExplodeDelayed or Deactivate.
        CancelInvoke();

        base.Hibernate();
    }
}
