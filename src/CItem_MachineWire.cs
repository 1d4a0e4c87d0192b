/*
 * A wire machine that, unlike the base, always builds the alternative tile from the next tile
 * column.
 */
using UnityEngine;

public class CItem_MachineWire : CItem_Machine
{
    public CItem_MachineWire(ushort id, CTile tile, CTile tileIcon)
		: base(id, tile, tileIcon, 0, 0x999999, CItemCell.Anchor.Special)
    {
    }

	public override void Init()
	{
		base.Init();
		m_tileAlternative = new CTile(m_tile.m_tileIndex.x + 1, m_tile.m_tileIndex.y, 1, m_tile.m_tileSize.x, 128);
		m_tileAlternative.CreateSprite(m_tile.m_textureName);
	}
}
