/*
 * Base for raw materials: not placeable by default, three-minute pickup, drawn from the materials
 * texture.
 */
using UnityEngine;

public class CItem_Material : CItemCell
{
	internal CItem_Material(ushort id, CTile tile, CTile tileIcon, ushort hpMax = 0, uint mainColor = 0xFFFFFF, CItemCell.Anchor anchor = CItemCell.Anchor.NotPlacable)
        : base(id, tile, tileIcon, hpMax, mainColor, anchor)
    {
        m_pickupDuration = 180; // 3 min
		m_categoryId = "CITEM_MATERIAL";
		m_tileTextureName = "items_materials";
    }
}
