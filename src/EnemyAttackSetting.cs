/*
 * Serializable set of tuning values for enemy attacks: hide delays, shoot idle and loading times,
 * attack counts, run speed range and rocket flight speed. The spawner passes one set to each
 * soldier it spawns.
 */
using UnityEngine;

[System.Serializable]
public class EnemyAttackSetting
{
    public float rpgFlyingSpeed;

    public float soldier_hide_delay_min_time = 0.5f;
    public float soldier_hide_delay_max_time = 3f;
    public float soldier_shoot_idle_min_time = 0.5f;
    public float soldier_shoot_idle_max_time = 2f;
    public float soldier_shoot_loading_min_time = 1f;
    public float soldier_shoot_loading_max_time = 3f;
    public float soldier_min_attack_count = 1;
    public float soldier_max_attack_count = 3;
    public float soldier_rpg_min_attack_count = 1;
    public float soldier_rpg_max_attack_count = 1;
    public float run_min_speed = 8;
    public float run_max_speed = 10;
}
