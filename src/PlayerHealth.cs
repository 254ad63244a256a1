using UnityEngine;

/// <summary>
/// The player's health: enemy fire lowers it through Player, heart pickups restore it.
/// </summary>
public class PlayerHealth : MonoBehaviour {
    public int maxHealth = 100;

    private bool isDead;
    private int currentHealth;

    void Awake() {
        currentHealth = maxHealth;
    }

    public void Restore() {
        isDead = false;
        currentHealth = maxHealth;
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
    }

    /// <summary>
    /// Heals all the damage taken; a dead player stays dead.
    /// </summary>
    public void RecoverDamage() {
        if (isDead) {
            return;
        }
        currentHealth = maxHealth;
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
}
