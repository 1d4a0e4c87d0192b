/*
 * Monster description for ground units; it differs from the monster defaults only by setting
 * m_canDive.
 */
using UnityEngine;

public class CUDescGround : CUDescMonster
{
    public CUDescGround(short id, int tier, float speed, Vector2 size, int hpMax, int armor, CAttackDesc attackDesc, CTilesUnit tiles, CStack[] loot) :
        base(id, typeof(CUnitGround), tier, speed, size, hpMax, armor, attackDesc, tiles, loot)
    {
        m_canDive = true;
    }
}
