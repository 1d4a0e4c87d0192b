/*
 * Boss description that selects CUnitBossDweller as the unit class and forwards every other
 * argument to CUDescBoss.
 */
using UnityEngine;

public class CUDescBossDweller : CUDescBoss
{
    public CUDescBossDweller(short id, int tier, float speed, Vector2 size, int hpMax, int armor, CAttackDesc attackDesc, CTilesUnit tiles, CStack[] loot,
                            Rect zoneHome, Rect zoneDetect, Rect zonePursuit) :
        base(id, typeof(CUnitBossDweller), tier, speed, size, hpMax, armor, attackDesc, tiles, loot, zoneHome, zoneDetect, zonePursuit)
    {
    }
}
