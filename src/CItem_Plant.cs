/*
 * Plants have life conditions, an optional dead tile and a nearby-plant limit. A dead plant drops
 * one dead-plant item; otherwise the material's drops apply.
 */
using UnityEngine;

public class CItem_Plant : CItem_Material
{
	internal int m_nbNearbyPlantsMax = 1;
	internal CTile m_tileDead;

	internal CLifeConditions m_conditions;
	CStack[] m_droppedItemDead;

	public CItem_Plant(ushort id, CTile tile, CTile tileIcon, ushort hpMax = 0, uint mainColor = 0xFFFF6E, CItemCell.Anchor anchor = CItemCell.Anchor.Everywhere, CLifeConditions conditions = null, CTile tileDead = null)
		: base(id, tile, tileIcon, hpMax, mainColor, anchor)
	{
		m_conditions = conditions;
		m_tileDead = tileDead;
		// The dead drop is built once and shared by every dead instance.
		m_droppedItemDead = new CStack[] { new CStack(GItems.deadPlant, 1, 1f) };
		if (m_tileDead != null) { m_tileDead.CreateSprite("items_materials"); }
		m_pickupDuration = 60; // One min
	}

	public override void Init()
	{
		base.Init();
		// Registers this plant with each mineral in its conditions, so Init needs m_conditions to
		// be set.
		for (int m = 0; m < m_conditions.m_minerals.Length; m++)
		{
			m_conditions.m_minerals[m].AddSupportedPlant(this);
		}
	}

	public override CStack[] GetDroppedItems(int2 pos)
	{
		// The cell's dead-plant state picks which drop array is used.
		return SWorld.Grid[pos.x, pos.y].HasDeadPlant() ? m_droppedItemDead : base.GetDroppedItems(pos);
	}
}
