/*
 * Tracks a machine's health and mirrors it in a bar whose width is the full width times the
 * remaining ratio. Set revives the machine at base health or at a saved value. Normal and
 * weak-point hits both go through TakeDamage, which reports death once through DieEffect and
 * otherwise passes the new ratio to HitEffect.
 */
using UnityEngine;


[RequireComponent(typeof(BoxCollider))]
public class MachineHealth : HitBehavior
{
    public int currentHealth;

    private bool isDead;
    public Canvas thisCanvas;
    public RectTransform healthBar;
    private float rectWidth;

    public EnemyBehavior enemyBehavior;
    private float remainHealthRatio;

    private int baseHealth;


    private Vector2 tempVec;


    private void Awake()
    {
     
        // Full bar width, read once before any Set shrinks the bar.
        rectWidth = healthBar.rect.width;
    }


    public void Set(RestoreMachineInfo restoreInfo)
    {
        thisCanvas.enabled = true;
        isDead = false;

        baseHealth = enemyBehavior.GetBaseHealth();
        currentHealth = baseHealth;

        if(restoreInfo != null)
        {
            // A restore replaces base health with the saved value as given; a default
            // RestoreMachineInfo carries 0.
            currentHealth = restoreInfo.restoreHealth;
        }

        healthBar.sizeDelta = new Vector2(rectWidth, healthBar.sizeDelta.y);
        UpdateHealthBar();
    }

    private void UpdateHealthBar()
    {
        // For example, 30 of 120 health gives 0.25, a bar a quarter of its full width.
        remainHealthRatio = (float)currentHealth / baseHealth;
        tempVec.Set(remainHealthRatio * rectWidth, healthBar.sizeDelta.y);

        healthBar.sizeDelta = tempVec;
    }


    public int GetCurrentHealth()
    {
        return currentHealth;
    }

    public float GetRemainHealthRatio()
    {
        return ((float)currentHealth / baseHealth);
    }
    
    public  override void GotHit(int damage, Vector3 hitPosition, bool hitByRPG)
    {
        TakeDamage(damage, hitPosition, hitByRPG, false);
    }

    public override void GotHitWeakPoint(int damage, Vector3 hitPosition, bool hitByRPG)
    {
        TakeDamage(damage, hitPosition, hitByRPG, true);
    }

    private void TakeDamage(int amount, Vector3 hitPosition, bool hitByRPG, bool weakPoint)
    {
        // After death, further hits are ignored until Set revives the machine.
        if (isDead) return;
        currentHealth -= amount;

        UpdateHealthBar();

        if (currentHealth <= 0)
        {
            isDead = true;
            enemyBehavior.DieEffect();
        }
        else
        {
            enemyBehavior.HitEffect(hitPosition, hitByRPG,  remainHealthRatio, weakPoint);
        }
    }

    void OnMachineDeadMessage()
    {
        thisCanvas.enabled = false;
    }

    void OnGameResetMessage()
    {
        Set(null);
    }


}
