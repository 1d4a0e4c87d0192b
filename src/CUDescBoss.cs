/*
 * Monster description for bosses that adds a home, a detect and a pursuit rectangle.
 */
using UnityEngine;
using System;

public class CUDescBoss : CUDescMonster
{
    public Rect m_zoneHome;
    public Rect m_zoneDetect;
    public Rect m_zonePursuit;

    public CUDescBoss(short id, Type unitClass, int tier, float speed, Vector2 size, int hpMax, int armor, CAttackDesc attackDesc, CTilesUnit tiles, CStack[] loot,
                        Rect zoneHome, Rect zoneDetect, Rect zonePursuit) :
        base(id, unitClass, tier, speed, size, hpMax, armor, attackDesc, tiles, loot)
    {
        m_zoneHome = zoneHome;
        m_zoneDetect = zoneDetect;
        m_zonePursuit = zonePursuit;
        // This body runs after the CUDescMonster body, so it replaces those defaults: a death
        // duration of 20 becomes 120 and a regen of 0.02 becomes 0.003.
        m_deathDuration = 120;
        m_regenSpeed = 0.003f;
        m_immuneToFire = true;
    }
}
