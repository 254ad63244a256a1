/*
 * Base class for machine enemies that ties together their optional health, shooting, patrol,
 * damage and renderer components. Set restarts them from optional restore data and shows the
 * machine, and Hibernate stops firing and hides damage. The default DieEffect hides, broadcasts
 * death, explodes, shakes the camera, reports the boss dead and deactivates one second later.
 * Subclasses override Awake, Set and DieEffect to add their own timing.
 */
using UnityEngine;

public class MachineBehavior : EnemyBehavior 
{
	[SerializeField] public Explosion explosion;
    [SerializeField] public MachineDamage machineDamage;
    [SerializeField] public FlashRenderer flashRenderer;
	
    [SerializeField] public MachineObserver machineObserver;
    [SerializeField] public MachineHealth machineHealth;
    [SerializeField] public MachineShoot machineShoot;
    [SerializeField] public MachinePatrolMovement machinePatrolMovement;

    [SerializeField] public BulletHitImpact bulletHitImpact; // 몬스터에 총을 맞을 때 충격 효과

    private CameraShake cameraShake;
	/// <summary>
	/// Default hit points returned by GetBaseHealth; subclasses replace this value in Awake.
	/// </summary>
	protected int BASE_HEALTH = 200;

    public virtual void Awake()
    {
		cameraShake = FindObjectOfType<CameraShake>();	
    }

	public virtual void Start()
	{
	}

	public void SetMachineObserver(MachineObserver observer)
	{
		machineObserver = observer;
	}

	public virtual void Set(RestoreMachineInfo restoreInfo)
	{
		// 체력과 이동에 진행되는 코루틴 정지
		CancelInvoke();
     
        if (machineHealth != null)
        {
            machineHealth.Set(restoreInfo); // 체력 초기화
        }

        if (machineShoot != null)
        {
            machineShoot.Set();
        }

        if (machinePatrolMovement != null)
        {
            machinePatrolMovement.Set(restoreInfo);
        }

        if (machineDamage != null)
        {
            // Runs after machineHealth.Set, so the damage display reflects the restored health.
            machineDamage.DisplayDamage(machineHealth.GetRemainHealthRatio());
        }

        Show();
    }

    public virtual void Hibernate()
    {
        CancelInvoke();

        machineShoot.StopFire();

        if (machineDamage != null)
        {
            machineDamage.HideDamage();
        }
    }

	public override int GetBaseHealth() { return BASE_HEALTH; }

	public virtual void OnDestroy()
	{}
	
    public virtual void Hide()
    {
        if (machineDamage != null)
        {
            machineDamage.HideDamage();
        }

        if (flashRenderer != null)
        {
            flashRenderer.HideRenderer();
        }
    }

    public virtual void Show()
    {
		if (flashRenderer != null)
        {
            flashRenderer.ShowRenderer();
        }
    }
    
    // 몬스터가 죽었을 경우 폭발 처리
    public virtual void Explode()
    {
        explosion.Explode();
    }

	public virtual void ShakeCamera(ShakeSize shakeSize)
	{
		cameraShake.StartShake(shakeSize);
	}
	
    public override void DieEffect()
    {
        Hide();

		BroadcastMessage(MessageDefine.OnMachineDeadMessage);

		Explode();
        ShakeCamera(ShakeSize.LARGE);

        // BossManager is told immediately, while the object stays active for one more second.
        Invoke("Deactivate", 1f);
        
        if (BossManager.instance != null)
        {
            BossManager.instance.OnBossDead();
        }
    }
    
    private void Deactivate()
    {
        gameObject.SetActive(false);
    }
	
	public void OnMachineArriveEndPoint()
	{
		if (machineObserver != null)
		{
			machineObserver.OnMachineArriveEndPoint(gameObject);
		}
	}
}
