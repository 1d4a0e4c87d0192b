/*
 * Boss description whose only addition is the unit class CUnitBossCrab; the remaining values are
 * passed through to CUDescBoss.
 */
using UnityEngine;

public class CUDescBossCrab : CUDescBoss
{
    public CUDescBossCrab(short id, int tier, float speed, Vector2 size, int hpMax, int armor, CAttackDesc attackDesc, CTilesUnit tiles, CStack[] loot,
                            Rect zoneHome, Rect zoneDetect, Rect zonePursuit) :
        base(id, typeof(CUnitBossCrab), tier, speed, size, hpMax, armor, attackDesc, tiles, loot, zoneHome, zoneDetect, zonePursuit)
    {
    }
}
