/*
 * Monster description for wall units. It adds run and fight tile variants and uses a period of 0.5
 * instead of 0.3 for m_pfPeriod, and it sets m_canDive.
 */
using UnityEngine;

public class CUDescWall : CUDescMonster
{
    public CTile m_animRunWall;
    public CTile m_animFightWall;

    public CUDescWall(short id, int tier, float speed, Vector2 size, int hpMax, int armor, CAttackDesc attackDesc, CTilesUnit tiles, CStack[] loot) :
        base(id, typeof(CUnitWall), tier, speed, size, hpMax, armor, attackDesc, tiles, loot)
    {
        m_pfPeriod = 0.5f;
        m_canDive = true;
    }
    protected override void LoadSprites(string texture)
    {
        base.LoadSprites(texture);
        // This runs inside the base constructor, so m_animRun and m_animFight must be non-null.
        // Each variant keeps the row and moves four tiles along x, so (0, 2) gives (4, 2).
        m_animRunWall = new CTile(m_animRun.m_tileIndex.x + 4, m_animRun.m_tileIndex.y, m_animRun.m_nbImages, 128, 128);
        m_animFightWall = new CTile(m_animFight.m_tileIndex.x + 4, m_animFight.m_tileIndex.y, m_animFight.m_nbImages, 128, 128);
        LoadTileSprites(m_animRunWall, texture);
        LoadTileSprites(m_animFightWall, texture);
    }
}
