/*
 * Boss description bound to CUnitBossBird; stats, zones and loot all come from the caller and from
 * CUDescBoss defaults.
 */
using UnityEngine;

public class CUDescBossBird : CUDescBoss
{
    public CUDescBossBird(short id, int tier, float speed, Vector2 size, int hpMax, int armor, CAttackDesc attackDesc, CTilesUnit tiles, CStack[] loot, 
                            Rect zoneHome, Rect zoneDetect, Rect zonePursuit) :
        base(id, typeof(CUnitBossBird), tier, speed, size, hpMax, armor, attackDesc, tiles, loot, zoneHome, zoneDetect, zonePursuit)
    {
    }
}
