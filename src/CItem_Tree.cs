/*
 * Trees are plants up to m_heightMax cells tall, drawn with four alive tiles and matching dead
 * tiles. Chopping drops wood and possibly a sapling, or nothing.
 */
using UnityEngine;

public class CItem_Tree : CItem_Plant
{
	internal int m_heightMax = 4;
	CStack[] m_droppedItemYoung;
	internal CTile[] m_tilesAlive;
	internal CTile[] m_tilesDead;
	CStack[] m_droppedItem;

    public CItem_Tree(ushort id, CTile tile, CTile tileIcon, ushort hpMax = 0, uint mainColor = 0xFFFF6E, CLifeConditions conditions = null, CItem droppedWood = null
                    , int height = 4, int nbNearbyPlantsMax = 0, CTile tileTop = null, CTile tile1 = null, CTile tile2 = null, CTile tileBottom = null)
        : base(id, tile, tileIcon, hpMax, mainColor, CItemCell.Anchor.Special, conditions)
    {
		// No dead tile is passed, so the base keeps it null.
		m_nbNearbyPlantsMax = nbNearbyPlantsMax;
		// The tile order is top, two middle tiles, then bottom; null entries are skipped in Init.
		m_tilesAlive = new CTile[] { tileTop, tile1, tile2, tileBottom };
		m_heightMax = height;
		m_droppedItemYoung = new CStack[0];
		// The tree drops itself with a 0.3 value and the wood with 1.
		m_droppedItem = new CStack[] { new CStack(this, 1, 0.3f), new CStack(droppedWood, 1, 1f) };
	}

	public override void Init()
	{
		base.Init();
		m_tilesDead = new CTile[m_tilesAlive.Length];
		for (int j = 0; j < m_tilesAlive.Length; j++)
		{
			if (m_tilesAlive[j] != null)
			{
				// Tree tiles are forced to 256 px before their sprites are made.
				m_tilesAlive[j].m_tileSize = int2.one * 256;
				m_tilesAlive[j].CreateSprite("trees");
				// Each dead tile uses the same tile index in the "trees_dead" texture.
				m_tilesDead[j] = new CTile(m_tilesAlive[j].m_tileIndex.x, m_tilesAlive[j].m_tileIndex.y, 1, 256, 256);
				m_tilesDead[j].CreateSprite("trees_dead");
			}
		}
	}

	public override CStack[] GetDroppedItems(int2 pos)
	{
		// Full drops only if the cell below is passable; otherwise the empty array is returned.
		return SWorld.Grid[pos.x, pos.y - 1].IsPassable() ? m_droppedItem : m_droppedItemYoung;
	}
}
