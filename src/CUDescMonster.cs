/*
 * Adds an attack, a loot list and the texture name to CUDesc. The CTilesUnit is unpacked into the
 * base constructor's texture and animation tiles, so it must not be null.
 */
using UnityEngine;
using System;

public class CUDescMonster : CUDesc
{
    public CAttackDesc m_attackDesc;
    public CStack[] m_loot;

    public string m_texture;

    public bool m_goAwayIfNoPf;

    public float m_pfPeriod = 0.3f;
    public float m_deathDuration = 20;

    public CUDescMonster(short id, Type unitClass, int tier, float speed, Vector2 size, int hpMax, int armor, CAttackDesc attackDesc, CTilesUnit tiles, CStack[] loot) :
        base(id, unitClass, tier, speed, size, hpMax, armor, tiles.m_texture, tiles.m_stand, tiles.m_run, tiles.m_jump, tiles.m_fight, tiles.m_dead)
    {
        m_attackDesc = attackDesc;
        m_loot = loot;
        m_texture = tiles.m_texture;
        // This is the default regen for monsters; CUDescBoss sets its own value after this line
        // runs.
        m_regenSpeed = 0.02f;
    }
}
