/*
 * Auto-building machine with no HP, grey colour and bottom anchoring, holding a recipe list and an
 * all-free flag.
 */
using System.Collections.Generic;

public class CItem_MachineAutoBuilder : CItem_Machine
{
    public bool m_allFree;
    public List<CRecipe> m_recipes = new List<CRecipe>();

    public CItem_MachineAutoBuilder(ushort id, CTile tile, CTile tileIcon)
        : base(id, tile, tileIcon, 0, 0x999999, CItemCell.Anchor.Bottom_Small)
    {
		m_isActivable = true;
		// The pickup duration is negative.
		m_pickupDuration = -1;
    }
}
