/*
 * Monster description for fish units; it sets m_goAwayIfNoPf, which CUDescMonster leaves false.
 */
using UnityEngine;

public class CUDescFish : CUDescMonster
{
    public CUDescFish(short id, int tier, float speed, Vector2 size, int hpMax, int armor, CAttackDesc attackDesc, CTilesUnit tiles, CStack[] loot) :
        base(id, typeof(CUnitFish), tier, speed, size, hpMax, armor, attackDesc, tiles, loot)
    {
        m_goAwayIfNoPf = true;
    }
}
