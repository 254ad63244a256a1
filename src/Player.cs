using UnityEngine;

/// <summary>
/// The player, on the GameObject tagged "Player": takes every enemy hit, ends the round at zero
/// health, and passes the touch input's shots and weapon choices on to PlayerShoot.
/// </summary>
public class Player : MonoBehaviour {
    /// <summary>
    /// Aim points for enemy guns and for enemy rockets and grenades; the player's own transform
    /// when unset.
    /// </summary>
    public Transform positionForEnemy;
    public Transform positionForEnemyRPG;

    private PlayerHealth playerHealth;
    private PlayerShoot playerShoot;
    private GameController gameController;
    private CameraShake cameraShake;

    void Awake() {
        playerHealth = GetComponent<PlayerHealth>();
        playerShoot = GetComponentInChildren<PlayerShoot>();
        gameController = FindObjectOfType<GameController>();
        cameraShake = FindObjectOfType<CameraShake>();
    }

    public Transform GetPositionForEmeny() {
        return positionForEnemy != null ? positionForEnemy : transform;
    }

    public Transform GetPositionForEmenyRPG() {
        return positionForEnemyRPG != null ? positionForEnemyRPG : transform;
    }

    /// <summary>
    /// The one entry for enemy fire. The player has no cover, so every call that reaches here
    /// hits: power is taken from PlayerHealth, and an explosive hit shakes the camera (a heavy one
    /// more). At zero health the round ends as Dead.
    /// </summary>
    public void CheckHitOrHidden(int power, bool explosive, bool heavy) {
        // Fire that lands after the round stopped, such as a rocket in flight at a win, does
        // nothing.
        if (playerHealth.IsDead() || !gameController.isInGame()) {
            return;
        }

        playerHealth.TakeDamage(power);

        if (explosive && cameraShake != null) {
            cameraShake.StartShake(heavy ? ShakeSize.LARGE : ShakeSize.MEDIUM);
        }

        if (playerHealth.IsDead()) {
            playerShoot.StopAutoShoot();
            gameController.WillBeEndGame(GameController.EndCause.Dead);
            gameController.EndGame(GameController.EndCause.Dead);
        }
    }

    public bool IsDead() {
        return playerHealth.IsDead();
    }

    /// <summary>
    /// Full health again, for a restart and for a revival alike. The weapons are reset by
    /// WeaponManager on the game messages.
    /// </summary>
    public void Reset(bool playerRevived) {
        playerShoot.StopAutoShoot();
        playerHealth.Restore();
    }

    public void SingleShoot() {
        playerShoot.SingleShoot();
    }

    public void StartAutoShootIfNeed() {
        playerShoot.StartAutoShootIfNeed();
    }

    public void StopAutoShoot() {
        playerShoot.StopAutoShoot();
    }

    /// <summary>
    /// False when the weapon is out of ammunition; the current weapon then stays.
    /// </summary>
    public bool ChangeWeapon(WeaponType weaponType) {
        return playerShoot.ChangeWeapon(weaponType);
    }

    /// <summary>
    /// Nothing to do: the weapons turn toward the crosshair on their own (Weapon.Update).
    /// </summary>
    public void OnCrosshairMoved() {
    }

    /// <summary>
    /// A second finger on the zoom button ends the drag without ending auto fire
    /// (TouchController's multi-touch branch), so zooming in stops it here.
    /// </summary>
    public void OnZoomIn() {
        playerShoot.StopAutoShoot();
    }
}
