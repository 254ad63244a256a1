/*
 * Shows damage smoke as a machine's health drops. Awake splits the health range into one threshold
 * per spawn position. DisplayDamage takes the remaining health ratio and starts the effect for
 * each crossed threshold that has not fired yet. Effects are created on first use, cached per
 * index and parented to this object; HideDamage stops them and re-arms all thresholds.
 */
using System.Collections.Generic;
using UnityEngine;

public class MachineDamage : MonoBehaviour
{
    public ParticleSystem damageParticle;


    public Transform[] spawnPositions;

    private int damageDisplaySectionCount;
    private float[] damageSmokeAppearWhenHealthRemain;
    private bool[] damageSmokeAppearFlag;

    private Dictionary<int, ParticleSystem> effectDic = new Dictionary<int, ParticleSystem>();

    private void Awake()
    {
        // There is one smoke section per spawn position, so an empty array leaves DisplayDamage
        // with nothing to do.
        damageDisplaySectionCount = spawnPositions.Length;

        damageSmokeAppearWhenHealthRemain = new float[damageDisplaySectionCount];
        damageSmokeAppearFlag = new bool[damageDisplaySectionCount];

        for (int i = 0; i < damageDisplaySectionCount; i++)
        {
            // Thresholds are evenly spaced, descending, and never reach 1 or 0: with 3 positions
            // they are 3/4, 2/4 and 1/4.
            damageSmokeAppearWhenHealthRemain[i] = (float)(damageDisplaySectionCount - i) / (damageDisplaySectionCount + 1);
        }
    }


    public void DisplayDamage(float remainHealthRatio)
    {

        for (int i = 0; i < damageDisplaySectionCount; i++)
        {
            // A single big hit can cross several thresholds at once, so every matching section is
            // shown in this call; the flag stops repeats.
            if (remainHealthRatio < damageSmokeAppearWhenHealthRemain[i] && !damageSmokeAppearFlag[i])
            {
                damageSmokeAppearFlag[i] = true;
                ShowDamageOfIndex(i);
            }
        }
    }

    private void ShowDamageOfIndex(int index)
    {
        Transform spawnInfo = spawnPositions[index];
        ParticleSystem damage;
        
        if(effectDic.ContainsKey(index))
        {
            damage = effectDic[index];

        }else
        {
            // The SetParent call below with worldPositionStays false keeps the spawn's
            // localPosition and rotation as local values, which places the smoke relative to this
            // machine.
            damage = Instantiate(damageParticle, spawnInfo.localPosition, spawnInfo.rotation);
            effectDic.Add(index, damage);
        }

        
        damage.gameObject.transform.localScale = spawnInfo.localScale;
        damage.transform.SetParent(transform, false);


        // Stop then Play restarts a cached effect from the beginning.
        damage.Stop();
        damage.Play();
    }


    public void HideDamage()
    {
        foreach (KeyValuePair<int, ParticleSystem> entry in effectDic)
        {
            ParticleSystem damage = entry.Value;
            damage.Stop();
        }

        
        // Clearing the flags lets the same thresholds fire again on the next DisplayDamage.
        for (int i = 0; i < damageSmokeAppearFlag.Length; i++)
        {
            
            damageSmokeAppearFlag[i] = false;
        }
    }


}
