/*
 * Plain data holder for respawning an enemy: its position or spawn point, weapon type, attack
 * setting, spawn index and health.
 */
using UnityEngine;

public class EnemyRespawnInfo
{
    public Vector3 spawnPos;
    public int spawnIndex;
    public EnemySpawnInfo spawnInfo;
    public WeaponType weaponType;
    public EnemyAttackSetting attackSetting;
    public int health;

    public EnemyRespawnInfo()
    {
    }

    public EnemyRespawnInfo(Vector3 spawnPos, WeaponType wType, EnemyAttackSetting aSetting, int sIndex, int aHelth)
    {
        // Set makes spawnInfo null, so this overload identifies the spawn only by its position.
        Set(null, wType, aSetting, sIndex, aHelth);
        this.spawnPos = spawnPos;
    }

    public EnemyRespawnInfo(EnemySpawnInfo sInfo, WeaponType wType, EnemyAttackSetting aSetting, int sIndex, int aHelth)
    {
        // spawnPos keeps its default zero vector here.
        Set(sInfo, wType, aSetting, sIndex, aHelth);
    }

    public void Set(EnemySpawnInfo sInfo, WeaponType wType, EnemyAttackSetting aSetting, int sIndex, int aHelth)
    {
        spawnInfo = sInfo;
        weaponType = wType;
        attackSetting = aSetting;
        spawnIndex = sIndex;
        health = aHelth;
    }
}
