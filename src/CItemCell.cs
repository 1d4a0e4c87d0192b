using UnityEngine;

/// <summary>
/// An item that can sit in a world cell. The numeric values of Anchor are sent to the native
/// simulation (CItem_PluginData.m_anchor), so keep their order.
/// </summary>
public class CItemCell : CItem
{
	public enum Anchor
	{
		NotPlacable,		// never placed in a cell (materials)
		Any,				// needs no support
		Replacable,			// needs no support, and other items may be placed over it (dirt)
		Everywhere,			// a neighbour below, a solid side or ceiling, or a background
		Special,			// placement checked by the item itself (wires) or grown (trees)
		Bottom_Small,		// stands on the cell below
		LeftRightBack_Big,	// held by a solid left or right neighbour, or by a background
		Everywhere_Small,	// stuck on any solid neighbour or on a background
		Everyside_Small,	// stuck on any solid neighbour
	}

	/// <summary>
	/// What a cell content offers to items placed next to it.
	/// </summary>
	public enum Anchorable
	{
		No,
		TopOnly,			// items may stand on it (platforms)
		Everywhere,
	}

	public ushort m_hpMax;
	public Color32 m_mainColor;
	public Anchor m_anchor;
	public int m_electricValue;				// > 0 produces, < 0 consumes
	public bool m_electricityOutletTop;		// wire corner: top-right instead of bottom-right
	public int m_lightIntensity;			// emitted light, 0..255 like CCell.m_light
	public bool m_isActivable;
	public CTile[] m_tilesAdditionalAnchors;

	CStack[] m_droppedItems;

	public CItemCell(ushort id, CTile tile, CTile tileIcon, ushort hpMax, uint mainColor, Anchor anchor)
		: base(id, tile, tileIcon)
	{
		m_hpMax = hpMax;
		m_mainColor = new Color32((byte)(mainColor >> 16), (byte)(mainColor >> 8), (byte)mainColor, 255);
		m_anchor = anchor;
		m_droppedItems = new CStack[] { new CStack(this, 1, 1f) };
	}

	public override void Init()
	{
		base.Init();
		if (m_tilesAdditionalAnchors != null)
		{
			for (int i = 0; i < m_tilesAdditionalAnchors.Length; i++)
			{
				if (m_tilesAdditionalAnchors[i] != null)
					m_tilesAdditionalAnchors[i].CreateSprite(m_tileTextureName);
			}
		}
	}

	//====================================================================
	// Properties read by the world, the drawing and the native simulation

	public virtual bool IsBlock() { return false; }
	public virtual bool IsBlockDoor() { return false; }
	public virtual bool IsPlatform() { return false; }
	public virtual bool IsReceivingForces() { return false; }
	public virtual bool IsDrawnOnForeground() { return false; }
	public virtual Anchorable IsAnchorableByBig() { return Anchorable.No; }
	public virtual Anchorable IsAnchorableBySmall() { return Anchorable.No; }

	/// <summary>
	/// Stacks dropped when the cell is destroyed: the item itself unless a subclass says otherwise.
	/// </summary>
	public virtual CStack[] GetDroppedItems(int2 pos)
	{
		return m_droppedItems;
	}

	public virtual void Activate(int2 pos)
	{
	}

	//====================================================================
	// Placement

	/// <summary>
	/// True if the item holds at p through its anchor. With checkCellFree the cell must also be
	/// free for it: empty, replaceable content, another wall for a wall, or a free backwall slot
	/// for a backwall.
	/// </summary>
	public bool CanItemBeAncheredAt(int2 p, bool checkCellFree)
	{
		if (m_anchor == Anchor.NotPlacable || !SWorld.GridRectM2.Contains((Vector2)p))
			return false;
		CCell[,] grid = SWorld.Grid;
		CItem_Wall wall = this as CItem_Wall;
		if (wall != null && wall.m_type == CItem_Wall.Type.Backwall)
			return !checkCellFree || grid[p.x, p.y].GetBackwall() == null;
		if (checkCellFree)
		{
			CItemCell content = grid[p.x, p.y].GetContent();
			if (content != null && content.m_anchor != Anchor.Replacable && !(wall != null && content is CItem_Wall))
				return false;
		}

		bool back = grid[p.x, p.y].HasBgSurfaceOrBackwall();
		switch (m_anchor)
		{
			case Anchor.Any:
			case Anchor.Replacable:
				return true;
			case Anchor.Special:
				return this is CItem_MachineWire || grid[p.x, p.y - 1].IsContentAnchorableByBig() == Anchorable.Everywhere;
			case Anchor.Everywhere:
				return back || grid[p.x, p.y - 1].IsContentAnchorableByBig() != Anchorable.No
					|| grid[p.x, p.y + 1].IsContentAnchorableByBig() == Anchorable.Everywhere
					|| grid[p.x - 1, p.y].IsContentAnchorableByBig() == Anchorable.Everywhere
					|| grid[p.x + 1, p.y].IsContentAnchorableByBig() == Anchorable.Everywhere;
			case Anchor.Bottom_Small:
				return grid[p.x, p.y - 1].IsContentAnchorableBySmall() != Anchorable.No;
			case Anchor.LeftRightBack_Big:
				return back || grid[p.x - 1, p.y].IsContentAnchorableByBig() == Anchorable.Everywhere
					|| grid[p.x + 1, p.y].IsContentAnchorableByBig() == Anchorable.Everywhere;
			case Anchor.Everywhere_Small:
			case Anchor.Everyside_Small:
				return (back && m_anchor == Anchor.Everywhere_Small)
					|| grid[p.x, p.y - 1].IsContentAnchorableBySmall() != Anchorable.No
					|| grid[p.x, p.y + 1].IsContentAnchorableBySmall() == Anchorable.Everywhere
					|| grid[p.x + 1, p.y].IsContentAnchorableBySmall() == Anchorable.Everywhere
					|| grid[p.x - 1, p.y].IsContentAnchorableBySmall() == Anchorable.Everywhere;
		}
		return false;
	}
}
