/*
 * Computes end-of-battle bonus points from remaining time and remaining health, each as a display
 * string plus a point value. Any revival used in the streak zeroes all bonuses and shows "-".
 */
using UnityEngine;

public class GamePointManager : MonoBehaviour {

    private GameController gameManager;
    private PlayerHealth playerHealth;

    private float TIME_BONUS_BY_SEC = 0.2f;
    private float HEALTH_BONUS_BY_PERCENT = 0.2f;

    public struct RecordBonus {
        public string record;
        public int point;

        public RecordBonus(string record, int point) {
            this.record = record;
            this.point = point;
        }
    }

    void Awake() {
        gameManager = GameObject.FindObjectOfType<GameController>();
        playerHealth = GameObject.FindObjectOfType<PlayerHealth>();
    }

    public void GetTimeRecordBonus(ref string record, ref int point) {
        if (GameController.instance.HasUsedRevivalChance()) {
            record = "-";
            point = 0;
        } else {
            float timeRemain = gameManager.GetRemainTime();
            record = Util.ConverToMinSec(timeRemain);
            // Truncated: with 45 seconds left, (int)(45 × 0.2) gives 9 points.
            point = (int)(timeRemain * TIME_BONUS_BY_SEC);
        }
    }

    public void GetHealthRecordBonus(ref string record, ref int point) {
        if (GameController.instance.HasUsedRevivalChance()) {
            record = "-";
            point = 0;
        } else {
            int health = playerHealth.GetRemainHealthRatio();
            record = health + "%";
            point = (int)(health * HEALTH_BONUS_BY_PERCENT);
        }
    }

    /// <summary>
    /// Each term is truncated separately, so it matches the sum of the two record methods: 45 s and
    /// 80% health give 9 + 16 = 25.
    /// </summary>
    public int GetTotalBonusPoint() {
        if (GameController.instance.HasUsedRevivalChance()) {
            return 0;
        }
        float timeRemain = gameManager.GetRemainTime();
        int health = playerHealth.GetRemainHealthRatio();
        return (int)(timeRemain * TIME_BONUS_BY_SEC) + (int)(health * HEALTH_BONUS_BY_PERCENT);
    }
}
