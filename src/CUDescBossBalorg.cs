/*
 * Boss description that fixes the unit class to CUnitBossBalrog; every other value comes from the
 * caller or from CUDescBoss.
 */
using UnityEngine;

public class CUDescBossBalorg : CUDescBoss
{
    public CUDescBossBalorg(short id, int tier, float speed, Vector2 size, int hpMax, int armor, CAttackDesc attackDesc, CTilesUnit tiles, CStack[] loot,
                            Rect zoneHome, Rect zoneDetect, Rect zonePursuit) :
        base(id, typeof(CUnitBossBalrog), tier, speed, size, hpMax, armor, attackDesc, tiles, loot, zoneHome, zoneDetect, zonePursuit)
    {
    }
}
