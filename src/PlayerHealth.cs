using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The player's health: enemy fire lowers it through Player, heart pickups restore it.
/// </summary>
public class PlayerHealth : MonoBehaviour {
    public int maxHealth = 100;

    /// <summary>
    /// Optional: filled by the remaining ratio.
    /// </summary>
    public Image healthBar;
    /// <summary>
    /// Optional: played on each hit.
    /// </summary>
    public AudioSource hitAudio;

    private bool isDead;
    private int currentHealth;

    void Awake() {
        currentHealth = maxHealth;
        UpdateHealthBar();
    }

    public void Restore() {
        isDead = false;
        currentHealth = maxHealth;
        UpdateHealthBar();
    }

    public void TakeDamage(int amount) {
        // Hits after death are ignored until Restore.
        if (isDead) {
            return;
        }

        currentHealth -= amount;
        if (currentHealth <= 0) {
            currentHealth = 0;
            isDead = true;
        }
        UpdateHealthBar();

        if (hitAudio != null) {
            hitAudio.PlayOneShot(hitAudio.clip);
        }
    }

    /// <summary>
    /// Heals all the damage taken; a dead player stays dead.
    /// </summary>
    public void RecoverDamage() {
        if (isDead) {
            return;
        }
        currentHealth = maxHealth;
        UpdateHealthBar();
    }

    public bool IsDead() {
        return isDead;
    }

    /// <summary>
    /// Percentage of maxHealth left, 0 to 100, rounded down: 45 of 60 gives 75.
    /// </summary>
    public int GetRemainHealthRatio() {
        return currentHealth * 100 / maxHealth;
    }

    private void UpdateHealthBar() {
        if (healthBar != null) {
            healthBar.fillAmount = (float)currentHealth / maxHealth;
        }
    }
}
