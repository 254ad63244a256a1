/*
 * Tracks an enemy's hit points, scales a health bar to the remaining fraction, and reports each
 * hit or death to the EnemyBehavior on the same object. Hits arrive through GotHit, which asks the
 * PinchZoomController whether the view is zoomed in. Zooming doubles the damage. An enemy flagged
 * as hittable only through the scope ignores any hit taken without zoom. Base health is read from
 * EnemyBehavior in Start, and Restore falls back to it.
 */
using UnityEngine;

public class EnemyHealth : HitBehavior {
    private bool isDead;
    private int baseHealth;
    private int currentHealth;

    public Canvas healthCanvas;
    public RectTransform healthBar;
    private float rectWidth;
    private float remainHealthRatio;

    private EnemyBehavior enemyBehavior;

    private PinchZoomController pinchZoomController;

    private bool onlyGotHitByZoom;

    Vector2 tempVec, tempVec1;

    void Awake() {
        enemyBehavior = GetComponent<EnemyBehavior>();
        pinchZoomController = GameObject.FindObjectOfType<PinchZoomController>();
    }

    void Start() {
        baseHealth = enemyBehavior.GetBaseHealth();
        currentHealth = baseHealth;

        if (healthBar != null) {
            // Full bar width is captured once; later widths are this value times the health ratio.
            rectWidth = healthBar.rect.width;
            tempVec.Set(rectWidth, healthBar.sizeDelta.y);
            healthBar.sizeDelta = tempVec;
            UpdateHealthBar();
        }
    }

    public void Restore(int health) {
        isDead = false;
        // Zero or negative input restores full base health.
        if (health > 0) {
            currentHealth = health;
        } else {
            currentHealth = baseHealth;
        }
        UpdateHealthBar();
    }

    private void UpdateHealthBar() {
        if (healthBar != null) {
            // Example: 30 of 100 health gives 0.3, so a 200-wide bar shrinks to 60.
            remainHealthRatio = (float)currentHealth / baseHealth;
            tempVec1.Set(remainHealthRatio * rectWidth, healthBar.sizeDelta.y);
            healthBar.sizeDelta = tempVec1;
        }
    }

    public int GetCurrentHealth() {
        return currentHealth;
    }

    public override void GotHit(int damage, Vector3 hitPosition, bool hitByRPG) {
        // When restricted to zoom hits, unzoomed shots do no damage at all.
        if (onlyGotHitByZoom && !pinchZoomController.IsZoomedIn()) {
            return;
        }

        if (pinchZoomController.IsZoomedIn()) {
            damage = damage * 2;
        }
        TakeDamage(damage, hitPosition, hitByRPG);
    }

    void TakeDamage(int amount, Vector3 hitPosition, bool hitByRPG) {
        // Once dead, further hits are ignored until Restore clears the flag.
        if (isDead) {
            return;
        }

        currentHealth -= amount;
        UpdateHealthBar();

        if (currentHealth <= 0) {
            isDead = true;
            enemyBehavior.DieEffect();
        } else {
            enemyBehavior.HitEffect(hitPosition, hitByRPG, remainHealthRatio, false);
        }
    }

    public void HideProgress() {
        if (healthCanvas != null) {
            healthCanvas.enabled = false;
        }
    }

    public void ShowProgress() {
        if (healthCanvas != null) {
            healthCanvas.enabled = true;
        }
    }

    public void SetOnlyGotHitByZoom(bool val) {
        onlyGotHitByZoom = val;
    }
}
