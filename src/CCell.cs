/*
 * Per-cell world state kept in SWorld.Grid: fluid, edge forces, packed flags, item and surface
 * ids, light, electricity and temperature. The accessors decode the bit flags and the three-bit
 * custom data field, turn ids into objects through GItems and GSurfaces, and derive passability
 * from the content, so an open door counts as free space. Save and Load handle the stored fields
 * in one fixed order, leaving out the forces and the pad; Load zeroes the forces.
 */
using System.IO;
using System.Runtime.InteropServices;

// One world cell. Blittable: the native simulation walks SWorld.Grid with the same layout (28 bytes).
[StructLayout(LayoutKind.Sequential)]
public struct CCell
{
	public float	m_water;		// fluid amount (>1 under pressure); soil moisture in minerals
	public float	m_forceX;		// force on the edge shared with x-1
	public float	m_forceY;		// force on the edge shared with y-1
	public int		m_flags;
	public ushort	m_contentId;
	public ushort	m_contentHP;
	public ushort	m_backwallId;
	public byte		m_bgSurfaceId;	// index in GSurfaces.BgSurfacesList, 0 = none
	public byte		m_light;
	public byte		m_electricity;	// (supply << 4) | value
	public byte		m_temp;
	/// <summary>
	/// The fields before this one take 26 bytes; the pad brings the sequential layout to the 28 the
	/// native side walks.
	/// </summary>
	public ushort	m_pad;

	/// <summary>
	/// All fields zero: no flags, no water, no backwall and no background surface.
	/// </summary>
	public static readonly CCell None = new CCell();

	public const int Flag_IsLava		= 1 << 0;
	public const int Flag_IsBurning		= 1 << 1;
	public const int Flag_WaterFall		= 1 << 2;
	public const int Flag_StreamLFast	= 1 << 3;
	public const int Flag_StreamRFast	= 1 << 4;
	public const int Flag_HasWireRight	= 1 << 5;
	public const int Flag_HasWireTop	= 1 << 6;	// = Flag_HasWireRight << 1
	public const int Flag_IsXReversed	= 1 << 7;
	public const int Flag_HasGrass		= 1 << 8;
	public const int Flag_GrassFrozen	= 1 << 9;
	public const int Flag_DeadPlant		= 1 << 10;
	public const int Flag_CustomData0	= 1 << 11;	// custom data: bits 11..13
	const int CustomDataShift = 11;
	/// <summary>
	/// Mask 7 &lt;&lt; 11 covers bits 11..13, so the field holds 0..7 and its lowest bit is
	/// Flag_CustomData0.
	/// </summary>
	const int CustomDataMask = 7 << CustomDataShift;

	//====================================================================
	// Flags

	public bool HasFlag(int mask) { return (m_flags & mask) != 0; }

	public void SetFlag(int mask, bool flag) {
		if (flag) m_flags |= mask;
		else m_flags &= ~mask;
	}

	public bool HasGrass() { return HasFlag(Flag_HasGrass); }

	public void SetGrass(bool grass = true, bool frozen = false) {
		SetFlag(Flag_HasGrass, grass);
		// Frozen is stored only together with grass, so SetGrass(false, true) clears both bits.
		SetFlag(Flag_GrassFrozen, grass && frozen);
	}

	public bool HasDeadPlant() { return HasFlag(Flag_DeadPlant); }
	public void SetDeadPlant(bool dead) { SetFlag(Flag_DeadPlant, dead); }

	public int GetCustomData() { return (m_flags & CustomDataMask) >> CustomDataShift; }
	/// <summary>
	/// Bits of v above the three kept are dropped: 5 sets bits 11 and 13 and reads back as 5, while
	/// 9 reads back as 1. Any odd value also sets Flag_CustomData0, which IsPassable reads as an
	/// open door.
	/// </summary>
	public void SetCustomData(int v) { m_flags = (m_flags & ~CustomDataMask) | ((v << CustomDataShift) & CustomDataMask); }

	public bool IsLava() { return HasFlag(Flag_IsLava); }
	/// <summary>
	/// Standing water needs more than 0.01 and a passable cell; falling water needs only more than
	/// 0.001 and the waterfall flag.
	/// </summary>
	public bool IsWaterS() { return m_water > 0.01f && !HasFlag(Flag_WaterFall) && IsPassable(); }
	public bool IsWaterF() { return m_water > 0.001f && HasFlag(Flag_WaterFall); }

	//====================================================================
	// Content, backwall, background

	public CItemCell GetContent() { return GItems.m_itemsById[m_contentId] as CItemCell; }

	/// <summary>
	/// Id 0 means no backwall; an id whose item is not a wall also yields null.
	/// </summary>
	public CItem_Wall GetBackwall() { return m_backwallId == 0 ? null : GItems.m_itemsById[m_backwallId] as CItem_Wall; }

	public CSurfaceBg GetBgSurface() { return m_bgSurfaceId == 0 ? null : GSurfaces.BgSurfacesList[m_bgSurfaceId]; }
	/// <summary>
	/// Null stores 0, which GetBgSurface reads back as null.
	/// </summary>
	public void SetBgSurface(CSurfaceBg s) { m_bgSurfaceId = (byte)(s == null ? 0 : s.m_id); }
	public bool HasBgSurface() { return m_bgSurfaceId != 0; }
	public bool HasBgSurfaceOrBackwall() { return m_bgSurfaceId != 0 || m_backwallId != 0; }

	public CSurface GetContentSurface() {
		CItem_Mineral mineral = GetContent() as CItem_Mineral;
		return mineral == null ? null : mineral.m_surface;
	}

	// Empty, not a block, or an open door (custom flag 0 set).
	public bool IsPassable() {
		CItemCell c = GetContent();
		if (c == null) return true;
		// Doors are passable only while custom bit 0 is set; other blocks never are, and non-block
		// contents such as platforms always are.
		return c.IsBlockDoor() ? HasFlag(Flag_CustomData0) : !c.IsBlock();
	}

	public bool IsContentBlock() { return !IsPassable(); }

	public bool IsContentPlatform() {
		CItemCell c = GetContent();
		return c != null && c.IsPlatform();
	}

	public bool IsContentBlockOrPlat() { return IsContentBlock() || IsContentPlatform(); }

	public bool IsContentAddingForces() {
		CItem_Wall w = GetContent() as CItem_Wall;
		return w != null && w.IsReceivingForces();
	}

	public CItemCell.Anchorable IsContentAnchorableByBig() {
		CItemCell c = GetContent();
		return c == null ? CItemCell.Anchorable.No : c.IsAnchorableByBig();
	}

	public CItemCell.Anchorable IsContentAnchorableBySmall() {
		CItemCell c = GetContent();
		return c == null ? CItemCell.Anchorable.No : c.IsAnchorableBySmall();
	}

	// Organic rock inside the organic zone; a moving lead (b) may also pass over a defense.
	public bool IsOrganicCanBecomeDefense(bool b) {
		CItemCell c = GetContent();
		return GetBgSurface() == GSurfaces.bgOrganic && (c == GItems.organicRock || (b && c == GItems.organicRockDefense));
	}

	//====================================================================
	// Save

	public void Save(BinaryWriter w) {
		// Writes 18 bytes per cell in this order; Load must read the same sequence.
		w.Write(m_contentId);
		w.Write(m_contentHP);
		w.Write(m_backwallId);
		w.Write(m_water);
		w.Write(m_flags);
		w.Write(m_bgSurfaceId);
		w.Write(m_light);
		w.Write(m_electricity);
		w.Write(m_temp);
	}

	public void Load(BinaryReader r) {
		m_contentId = r.ReadUInt16();
		m_contentHP = r.ReadUInt16();
		m_backwallId = r.ReadUInt16();
		m_water = r.ReadSingle();
		m_flags = r.ReadInt32();
		m_bgSurfaceId = r.ReadByte();
		m_light = r.ReadByte();
		m_electricity = r.ReadByte();
		m_temp = r.ReadByte();
		// Forces are not saved, so they are cleared rather than kept from whatever the cell held
		// before.
		m_forceX = m_forceY = 0;
	}
}
