using UnityEngine;

/// <summary>
/// A built wall, support, door, platform or backwall. Walls other than backwalls carry their
/// weight through the native force solver and break once a force reaches m_forceResist.
/// </summary>
public class CItem_Wall : CItemCell
{
	public enum Type
	{
		Wall,		// solid block
		Support,	// carries forces but units pass through
		Door,		// solid while closed (CCell.Flag_CustomData0 clear)
		Platform,	// stood on from above, passed through from below
		Backwall,	// placed in the cell's backwall slot, behind the content
	}

	public Type m_type;
	public float m_weight;
	public float m_forceResist;
	public CTile m_tileDoorClosed;

	public CItem_Wall(ushort id, CTile tile, CTile tileIcon, ushort hpMax, uint mainColor, float weight, float forceResist, Type type = Type.Wall, CTile tileDoorClosed = null)
		: base(id, tile, tileIcon, hpMax, mainColor, type == Type.Platform ? Anchor.LeftRightBack_Big : Anchor.Any)
	{
		m_type = type;
		m_weight = weight;
		m_forceResist = forceResist;
		m_tileDoorClosed = tileDoorClosed;
		m_isActivable = (type == Type.Door);
		m_categoryId = "CITEM_WALL";
		m_tileTextureName = "items_walls";
	}

	public override void Init()
	{
		base.Init();
		if (m_tileDoorClosed != null)
			m_tileDoorClosed.CreateSprite(m_tileTextureName);
	}

	public override bool IsBlock() { return m_type == Type.Wall || m_type == Type.Door; }
	public override bool IsBlockDoor() { return m_type == Type.Door; }
	public override bool IsPlatform() { return m_type == Type.Platform; }
	public override bool IsReceivingForces() { return m_type != Type.Backwall; }
	public override bool IsDrawnOnForeground() { return m_type != Type.Platform; }

	public override Anchorable IsAnchorableByBig()
	{
		return m_type == Type.Backwall ? Anchorable.No : m_type == Type.Platform ? Anchorable.TopOnly : Anchorable.Everywhere;
	}

	public override Anchorable IsAnchorableBySmall()
	{
		return IsAnchorableByBig();
	}

	/// <summary>
	/// Opens or closes a door. It stays open while a unit stands in it.
	/// </summary>
	public override void Activate(int2 pos)
	{
		base.Activate(pos);
		if (m_type != Type.Door)
			return;
		bool open = SWorld.Grid[pos.x, pos.y].HasFlag(CCell.Flag_CustomData0);
		if (open && SSingleton<SUnits>.Inst.IsUnitInCell(pos))
			return;
		SWorld.Grid[pos.x, pos.y].SetFlag(CCell.Flag_CustomData0, !open);
		(open ? GSounds.doorClose : GSounds.doorOpen).Play((Vector2)pos + Vector2.one * 0.5f);
	}
}
