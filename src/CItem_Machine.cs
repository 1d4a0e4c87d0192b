/*
 * Handles activation of machine items. A teleporter jumps the player to another teleporter in a
 * powered cell. The rocket top starts the end cinematic once the rocket below it is complete.
 * Machines with a negative electric value get a second tile that sits next to the main one in the
 * texture.
 */
using UnityEngine;

public class CItem_Machine : CItemCell
{
	public float m_customValue;
	internal CTile m_tileAlternative;    
    /// <summary>
    /// The time of the last jump; Reset puts it back to float.MinValue so the first use never
    /// counts as cooling.
    /// </summary>
    float m_lastTimeTeleportUsed = float.MinValue;

    public CItem_Machine(ushort id, CTile tile, CTile tileIcon, ushort hpMax, uint mainColor, CItemCell.Anchor anchor = CItemCell.Anchor.Everywhere)
        : base(id, tile, tileIcon, hpMax, mainColor, anchor)
    {
		m_categoryId = "CITEM_MACHINE";
		m_tileTextureName = "items_machines";
    }

	public override void Init()
	{
		base.Init();
		if (m_electricValue < 0)
		{
			// The alternative tile is the next tile column to the right in the same texture.
			m_tileAlternative = new CTile(m_tile.m_tileIndex.x + 1, m_tile.m_tileIndex.y, 1, m_tile.m_tileSize.x, 128);
			m_tileAlternative.CreateSprite(m_tile.m_textureName);
		}
	}

    public override void Reset()
    {
        base.Reset();
        m_lastTimeTeleportUsed = float.MinValue;
    }

	public override void Activate(int2 pos)
	{
		base.Activate(pos);
		if (this == GItems.teleport)
		{
			float d = G.m_simuTime - m_lastTimeTeleportUsed;
			// A second activation within 0.1 s of simulation time after a jump is refused.
			if (d > 0 && d < 0.1f)
			{
				SSingletonScreen<SScreenMessages>.Inst.AddMessage(SLoc.GetText("MESSAGE_TELEPORTER_COOLING"), SScreenMessages.MessageType.Red, Vector2.up * 300, 1.5f,
					fadein:0.1f, fadeout:0.3f);
			}
			else if (SWorld.Grid[pos.x, pos.y].m_electricity != 0)
			{
				// Holding shift scans forward through the cells; otherwise it scans backward.
				bool sequenzialSearch = SInputs.shift.IsKey();
				int2 teleportPos = pos;
				int nbCells = G.m_gs.x * G.m_gs.y;
				for (int i = 1; i < nbCells; i++)
				{
					// Cells are numbered row by row and the number wraps. With a grid 100 wide,
					// (5,2) is 205; the next cell is 206 forward or 204 backward.
					int index = SMisc.Modulo(pos.x + pos.y * G.m_gs.x + (sequenzialSearch ? i : -i), nbCells);
					teleportPos = new int2(SMisc.Modulo(index, G.m_gs.x), index / G.m_gs.x);
					if (SWorld.Grid[teleportPos.x, teleportPos.y].GetContent() == GItems.teleport)
					{
						break;
					}
				}
				// The check is repeated because a scan that finds nothing ends on the last cell it
				// visited.
				if (SWorld.Grid[teleportPos.x, teleportPos.y].GetContent() == GItems.teleport && teleportPos != pos)
				{
					// The player is placed at the cell's horizontal centre and a quarter of the
					// way up.
					G.m_player.Pos = (Vector2)teleportPos + new Vector2(0.5f, 0.25f);   // Adjust center of player
					m_lastTimeTeleportUsed = G.m_simuTime;
					GSounds.teleport.Play(G.m_player.Pos);
				}
				else
				{
					SSingletonScreen<SScreenMessages>.Inst.AddMessage(SLoc.GetText("MESSAGE_TELEPORT_NOT_FOUND"), SScreenMessages.MessageType.Red, Vector2.up * 300, 1.5f,
						fadein : 0.1f, fadeout: 0.3f);
				}
			}
		}
		else if (this == GItems.rocketTop)
		{
			bool allRocketPartsPlaced = true;
			// The five cells below must be tanks and the sixth an engine.
			for (int i = 1; i < 6; i++)
			{
				allRocketPartsPlaced &= (SSingleton<SWorld>.Inst.GetCellContent(pos - int2.up * i) == GItems.rocketTank);
			}
			allRocketPartsPlaced &= (SSingleton<SWorld>.Inst.GetCellContent(pos - int2.up * 6) == GItems.rocketEngine);

			if (!allRocketPartsPlaced)
			{
				SSingletonScreen<SScreenMessages>.Inst.AddMessage(SLoc.GetText("MESSAGE_ROCKET_UNFINISHED"), SScreenMessages.MessageType.Red, Vector2.up * 300, 1.5f,
					fadein: 0.1f, fadeout: 0.3f);
			}
            else
            {
                SSingleton<SGame>.Inst.LaunchEndCinematic();
            }
		}
	}

	internal bool CanWireBePlacedAt(int2 p, int wireDir)
	{
		// A wire fits if this cell has a background or an anchor for big items. Direction 0 also
		// accepts the cell to the right, and direction 1 the cell above.
		return (SWorld.Grid[p.x, p.y].HasBgSurfaceOrBackwall() || SWorld.Grid[p.x, p.y].IsContentAnchorableByBig() == CItemCell.Anchorable.Everywhere)
				|| (wireDir == 0 && (SWorld.Grid[p.x + 1, p.y].HasBgSurfaceOrBackwall() || SWorld.Grid[p.x + 1, p.y].IsContentAnchorableByBig() == CItemCell.Anchorable.Everywhere))
				|| (wireDir == 1 && (SWorld.Grid[p.x, p.y + 1].HasBgSurfaceOrBackwall() || SWorld.Grid[p.x, p.y + 1].IsContentAnchorableByBig() == CItemCell.Anchorable.Everywhere));
	}
}
