/// <summary>
/// Describes a solid block item that receives forces, lets both big and small items anchor to it
/// anywhere, and is drawn on the foreground. The constructor sets the icon texture to the minerals
/// sheet only when an icon tile was given. It maps isReplacable to a Replacable anchor, and
/// otherwise to Any. AddSupportedPlant creates its plant list on the first add. GetDroppedItems
/// returns one organicRockDefense only for organicRockDefenseLead, and null for every other
/// mineral.
/// </summary>
public class CItem_Mineral : CItemCell {
    public CSurface m_surface;
    public System.Collections.Generic.List<CItem_Plant> m_plantsSupported;
    public bool m_isCrystalGrowingOnWater; // Does the mineral crystal continue growing on top of water?
    public bool m_isDisplayInSameDirection;
    public bool m_canBeMetalDetected;

    public CItem_Mineral(ushort id, CTile tile, CTile tileIcon, ushort hpMax, uint mainColor, CSurface surface, bool
        isReplacable = false)
        : base(id, tile, tileIcon, hpMax, mainColor, isReplacable ? Anchor.Replacable : Anchor.Any) {
        if (tileIcon != null)
            m_tileIcon.m_textureName = "items_minerals";

        m_surface = surface;

        m_categoryId = "CITEM_MINERAL";
        m_tileTextureName = "items_minerals";
    }

    public override bool IsBlock() {
        return true;
    }

    public override bool IsReceivingForces() {
        return true;
    }

    public override Anchorable IsAnchorableByBig() {
        return Anchorable.Everywhere;
    }

    public override Anchorable IsAnchorableBySmall() {
        return Anchorable.Everywhere;
    }

    public override bool IsDrawnOnForeground() {
        return true;
    }

    internal void AddSupportedPlant(CItem_Plant plant) {
        if (m_plantsSupported == null)
            m_plantsSupported = new System.Collections.Generic.List<CItem_Plant>();

        m_plantsSupported.Add(plant);
    }

    public override CStack[] GetDroppedItems(int2 pos) {
        if (this == GItems.organicRockDefenseLead)
            return CStack.CreateList(
                GItems.organicRockDefense, 1, 1
            );

        return null;
    }
}
