/*
 * Monster description for bird units; it fixes the unit class to CUnitBird and changes no other
 * default.
 */
using UnityEngine;

public class CUDescBird : CUDescMonster
{
    public CUDescBird(short id, int tier, float speed, Vector2 size, int hpMax, int armor, CAttackDesc attackDesc, CTilesUnit tiles, CStack[] loot) :
        base(id, typeof(CUnitBird), tier, speed, size, hpMax, armor, attackDesc, tiles, loot)
    {
    }
}
