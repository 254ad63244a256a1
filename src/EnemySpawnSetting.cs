/*
 * Serializable spawn tuning: how often each soldier type appears, a spawn interval range and
 * limits on enemies on screen.
 */
using UnityEngine;

[System.Serializable]
public class EnemySpawnSetting
{
    public int rpg_soldier_frequency;
    public int grenade_soldier_frequency;

    public float min_spawn_interval = 1.0f;
    public float max_spawn_interval = 4.0f;
    public float max_enemy_count_on_screen = 2;

    public int start_enemy_count_on_screen = 0;
}
