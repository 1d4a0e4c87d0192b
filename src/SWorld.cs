using UnityEngine;
using System;

/// <summary>
/// The world grid and its cell operations, and the per-step run of the simulation passes.
/// Cell (x,y) has the flat index x*gs.y + y, the layout the plugin walks.
/// </summary>
public class SWorld : SSingleton<SWorld>
{
	public static CCell[,]		Grid;
	public static Rect			GridRect;
	public static Rect			GridRectM2;
	// Flat indices of the walls that add forces (CItem_Wall receiving forces); minerals are the fixed supports.
	public static CList<int>	CellsWithForce = new CList<int>(-1);

	// The largest position that still indexes a cell.
	public static Vector2 Gs { get { return new Vector2(G.m_gs.x - 1, G.m_gs.y - 1); } }

	static CCellLocal[,]		m_cellsLocal;
	static bool[]				m_inForceList;		// mirrors CellsWithForce by flat index, so SetContent never scans it

	const int					m_lightMargin = 16;

	//================================================================================
	//================================================================================
	public static CCellLocal GetCellLocal(int x, int y)
	{
		CCellLocal cl = m_cellsLocal[x, y];
		if (cl == null)
		{
			cl = new CCellLocal();
			m_cellsLocal[x, y] = cl;
		}
		return cl;
	}

	//================================================================================
	// Terrain damage on the cells whose centre lies in the disc; withDrops gives the loot back.
	//================================================================================
	public static void DoDamageAOE(Vector2 pos, int radius, int damage, bool withDrops = false)
	{
		if (Grid == null || damage <= 0)
			return;
		ushort dmg = (ushort)Math.Min(damage, ushort.MaxValue);
		float r2 = (radius + 0.5f) * (radius + 0.5f);
		int xMin = Math.Max(0, (int)Math.Floor(pos.x) - radius), xMax = Math.Min(G.m_gs.x - 1, (int)Math.Floor(pos.x) + radius);
		int yMin = Math.Max(0, (int)Math.Floor(pos.y) - radius), yMax = Math.Min(G.m_gs.y - 1, (int)Math.Floor(pos.y) + radius);
		for (int x = xMin; x <= xMax; x++)
		{
			for (int y = yMin; y <= yMax; y++)
			{
				float dx = x + 0.5f - pos.x, dy = y + 0.5f - pos.y;
				if (dx * dx + dy * dy < r2)
					Inst.DoDamageToCell(new int2(x, y), dmg, 1, !withDrops);
			}
		}
	}

	//================================================================================
	//================================================================================
	protected override void OnInit()
	{
		G.m_gs = G.m_gsDefault;
	}

	// GenerateEmptyWorld, which follows, resets the grid and the force list
	public void OnStartGameFirstStep()
	{
	}

	public void GenerateEmptyWorld()
	{
		int2 gs = G.m_gs;
		Grid = new CCell[gs.x, gs.y];
		m_cellsLocal = new CCellLocal[gs.x, gs.y];
		m_inForceList = new bool[gs.x * gs.y];
		CellsWithForce.Clear();
		GridRect = new Rect(0, 0, gs.x, gs.y);
		GridRectM2 = new Rect(2, 2, gs.x - 4, gs.y - 4);
	}

	public void OnStartGame_FinalStep()
	{
		// A load writes the cells directly, so the force list is rebuilt from the grid.
		CellsWithForce.Clear();
		Array.Clear(m_inForceList, 0, m_inForceList.Length);
		for (int x = 0; x < G.m_gs.x; x++)
		{
			for (int y = 0; y < G.m_gs.y; y++)
			{
				if (IsAddingForces(Grid[x, y].GetContent()))
				{
					m_inForceList[x * G.m_gs.y + y] = true;
					CellsWithForce.Add(x * G.m_gs.y + y);
				}
			}
		}
		UpdateLightSunValue();
	}

	//================================================================================
	// Each simulation step: water (rain under the cloud), forces and wall breaking,
	// electricity, plants and organic rock, light around the camera, wet cells.
	//================================================================================
	protected override void OnUpdateSimu()
	{
		if (Grid == null)
			return;
		SWorldDll dll = SSingleton<SWorldDll>.Inst;
		double t = GVars.m_simuTimeD;
		double dt = G.m_simuDeltaTimeD;

		UpdateLightSunValue();
		dll.ProcessWater(t, dt, G.m_rain ? 1 : 0, SGame.CloudRadius, SGame.GetCloudCenter());
		dll.ProcessForces();
		BreakMostOverloadedWall();
		dll.ProcessElectricity(t, dt);
		dll.ProcessSimu(t, dt);

		Vector2 lMin = new Vector2(Mathf.Clamp(G.m_camMin.x - m_lightMargin, 1, G.m_gs.x - 1), Mathf.Clamp(G.m_camMin.y - m_lightMargin, 1, G.m_gs.y - 1));
		Vector2 lMax = new Vector2(Mathf.Clamp(G.m_camMax.x + m_lightMargin, 1, G.m_gs.x - 1), Mathf.Clamp(G.m_camMax.y + m_lightMargin, 1, G.m_gs.y - 1));
		dll.ProcessLightingSquare(lMin, lMax);

		// A flashlight in the bar lights the cells within its range of the player, fading with distance.
		CItem_Device flashLight = G.m_player != null ? SItems.Inst.GetBestOfGroupInBar("FlashLight") : null;
		if (flashLight != null)
		{
			float range = flashLight.m_customValue;
			Vector2 c = G.m_player.PosCenter;
			for (int x = Math.Max(0, (int)(c.x - range)); x <= Math.Min(G.m_gs.x - 1, (int)(c.x + range)); x++)
			{
				for (int y = Math.Max(0, (int)(c.y - range)); y <= Math.Min(G.m_gs.y - 1, (int)(c.y + range)); y++)
				{
					float light = 255 * (1 - (new Vector2(x + 0.5f, y + 0.5f) - c).magnitude / range);
					if (light > Grid[x, y].m_light)
						Grid[x, y].m_light = (byte)light;
				}
			}
		}

		// Wetness shown on grass eases toward the water of the visible cells.
		int xMin = Math.Max(0, (int)Math.Floor(G.m_camMin.x) - 1), xMax = Math.Min(G.m_gs.x - 1, (int)Math.Floor(G.m_camMax.x) + 2);
		int yMin = Math.Max(0, (int)Math.Floor(G.m_camMin.y) - 1), yMax = Math.Min(G.m_gs.y - 1, (int)Math.Floor(G.m_camMax.y) + 2);
		for (int x = xMin; x <= xMax; x++)
		{
			for (int y = yMin; y <= yMax; y++)
			{
				CCellLocal cl = GetCellLocal(x, y);
				float target = Grid[x, y].IsPassable() ? Mathf.Min(Grid[x, y].m_water, 0.15f) : 0f;
				cl.m_waterSlowed = Mathf.MoveTowards(cl.m_waterSlowed, target, 0.15f * (float)dt);
			}
		}
	}

	void BreakMostOverloadedWall()
	{
		int[] cells = CellsWithForce.GetArray();
		int best = -1;
		float bestRatio = 1f;
		for (int n = 0; n < CellsWithForce.Count; n++)
		{
			int x = cells[n] / G.m_gs.y, y = cells[n] % G.m_gs.y;
			CItem_Wall wall = Grid[x, y].GetContent() as CItem_Wall;
			if (wall == null || wall.m_forceResist <= 0)
				continue;
			float ratio = GetForceMaxInCell(x, y) / wall.m_forceResist;
			if (ratio > bestRatio)
			{
				bestRatio = ratio;
				best = cells[n];
			}
		}
		// One wall per step: the loads are solved again before the next one breaks.
		if (best >= 0)
			DestroyCell(new int2(best / G.m_gs.y, best % G.m_gs.y), 1, false, true);
	}

	//================================================================================
	//================================================================================
	static bool IsAddingForces(CItemCell item)
	{
		return item is CItem_Wall && item.IsReceivingForces();
	}

	static void RemoveForceEntry(int i, int j)
	{
		m_inForceList[i * G.m_gs.y + j] = false;
		CellsWithForce.RemoveFirst(i * G.m_gs.y + j);
		Grid[i, j].m_forceX = 0;
		Grid[i, j].m_forceY = 0;
		if (i + 1 < G.m_gs.x) Grid[i + 1, j].m_forceX = 0;
		if (j + 1 < G.m_gs.y) Grid[i, j + 1].m_forceY = 0;
	}

	public void SetContent(int2 p, CItemCell item, bool isBackwall = false)
	{
		SetContent(p.x, p.y, item, isBackwall);
	}

	public void SetContent(int i, int j, CItemCell item, bool isBackwall = false)
	{
		ushort id = item != null ? item.m_id : (ushort)0;
		if (isBackwall)
		{
			Grid[i, j].m_backwallId = id;
			return;
		}
		if (Grid[i, j].m_contentId != id)
		{
			Grid[i, j].m_contentId = id;
			Grid[i, j].SetGrass(false);
			Grid[i, j].SetDeadPlant(false);
			Grid[i, j].SetFlag(CCell.Flag_IsBurning, false);
			Grid[i, j].SetFlag(CCell.Flag_IsXReversed, item is CItem_Defense && G.m_player != null && !G.m_player.IsFacingRight());
			Grid[i, j].SetCustomData(0);
		}
		Grid[i, j].m_contentHP = item != null ? item.m_hpMax : (ushort)0;

		bool adds = IsAddingForces(item);
		int idx = i * G.m_gs.y + j;
		if (adds && !m_inForceList[idx])
		{
			m_inForceList[idx] = true;
			CellsWithForce.Add(idx);
		}
		else if (!adds && m_inForceList[idx])
		{
			RemoveForceEntry(i, j);
		}
	}

	//================================================================================
	// Mode 0 is a silent clear; with another mode and isRecycle the cell's drops are spawned.
	// An empty cell loses its backwall instead.
	//================================================================================
	public void DestroyCell(int2 p, int mode = 0, bool isRecycle = true, bool allowShakeScreen = false)
	{
		if (Grid == null || !GridRect.Contains(new Vector2(p.x, p.y)))
			return;
		CItemCell content = Grid[p.x, p.y].GetContent();
		CItemCell removed = content != null ? content : Grid[p.x, p.y].GetBackwall();
		if (removed == null)
			return;

		if (isRecycle && mode != 0)
		{
			CStack[] drops = content != null ? content.GetDroppedItems(p) : null;
			Vector2 pos = new Vector2(p.x + 0.5f, p.y + 0.5f);
			if (drops == null)
			{
				SSingleton<SItems>.Inst.CreatePickup(removed, 1, pos);
			}
			else
			{
				for (int k = 0; k < drops.Length; k++)
				{
					if (drops[k] != null && drops[k].m_item != null)
						SSingleton<SItems>.Inst.CreatePickup(drops[k].m_item, drops[k].m_nb * drops[k].m_probability, pos);
				}
			}
		}

		if (content != null)
		{
			// A block's water is soil moisture, not a fluid to release.
			if (content.IsBlock())
				Grid[p.x, p.y].m_water = 0;
			SetContent(p.x, p.y, null);
		}
		else
		{
			Grid[p.x, p.y].m_backwallId = 0;
		}

		if (allowShakeScreen)
			SGame.ShakeCam(UnityEngine.Random.value * 2 * Mathf.PI, 2);
	}

	//================================================================================
	// Returns true when the damage destroyed the content. Mode 1 (struck) gives the drops back
	// unless noDrop; mode 2 (water, decay) never drops.
	//================================================================================
	public bool DoDamageToCell(int2 p, ushort damage, int mode = 1, bool noDrop = false)
	{
		if (GetCellContent(p) == null)
			return false;
		if (Grid[p.x, p.y].m_contentHP > damage)
		{
			Grid[p.x, p.y].m_contentHP -= damage;
			return false;
		}
		DestroyCell(p, mode, mode == 1 && !noDrop);
		return true;
	}

	public void RepairCell(int2 p, ushort amount)
	{
		CItemCell content = GetCellContent(p);
		if (content != null)
			Grid[p.x, p.y].m_contentHP = (ushort)Math.Min(Grid[p.x, p.y].m_contentHP + amount, content.m_hpMax);
	}

	// Called before SetContent puts newWall in place of oldWall: the old wall comes back as a pickup.
	public void ReplaceWall(int2 p, CItem_Wall oldWall, CItem_Wall newWall)
	{
		if (oldWall != null && oldWall != newWall)
			SSingleton<SItems>.Inst.CreatePickup(oldWall, 1, new Vector2(p.x + 0.5f, p.y + 0.5f));
	}

	public CItemCell GetCellContent(int2 p)
	{
		if (Grid == null || !GridRect.Contains(new Vector2(p.x, p.y)))
			return null;
		return Grid[p.x, p.y].GetContent();
	}

	//================================================================================
	// Light 0..1. By default interpolated between cell centres; with cornerCells the mean of
	// the four cells (x..x+1, y..y+1), which is exactly 0 when all four are dark.
	//================================================================================
	public float GetLight(Vector2 pos, bool cornerCells = false)
	{
		if (Grid == null)
			return 1f;
		int gx = G.m_gs.x, gy = G.m_gs.y;
		if (cornerCells)
		{
			int x = Mathf.Clamp((int)Math.Floor(pos.x), 0, gx - 2), y = Mathf.Clamp((int)Math.Floor(pos.y), 0, gy - 2);
			int sum = Grid[x, y].m_light + Grid[x + 1, y].m_light + Grid[x, y + 1].m_light + Grid[x + 1, y + 1].m_light;
			return sum / (4 * 255f);
		}
		float fx = pos.x - 0.5f, fy = pos.y - 0.5f;
		float flx = (float)Math.Floor(fx), fly = (float)Math.Floor(fy);
		float tx = Mathf.Clamp01(fx - flx), ty = Mathf.Clamp01(fy - fly);
		int x0 = Mathf.Clamp((int)flx, 0, gx - 1), x1 = Mathf.Clamp((int)flx + 1, 0, gx - 1);
		int y0 = Mathf.Clamp((int)fly, 0, gy - 1), y1 = Mathf.Clamp((int)fly + 1, 0, gy - 1);
		float a = Grid[x0, y0].m_light + (Grid[x1, y0].m_light - Grid[x0, y0].m_light) * tx;
		float b = Grid[x0, y1].m_light + (Grid[x1, y1].m_light - Grid[x0, y1].m_light) * tx;
		return (a + (b - a) * ty) / 255f;
	}

	public float GetForceMaxInCell(int x, int y)
	{
		if (Grid == null || x < 0 || y < 0 || x >= G.m_gs.x || y >= G.m_gs.y)
			return 0f;
		float f = Math.Max(Math.Abs(Grid[x, y].m_forceX), Math.Abs(Grid[x, y].m_forceY));
		if (x + 1 < G.m_gs.x) f = Math.Max(f, Math.Abs(Grid[x + 1, y].m_forceX));
		if (y + 1 < G.m_gs.y) f = Math.Max(f, Math.Abs(Grid[x, y + 1].m_forceY));
		return f;
	}

	// Day 1, night 0.1, with a ramp at dawn and dusk as long as half the night.
	public void UpdateLightSunValue()
	{
		float half = SGame.NightDuration / 2;
		float day = Mathf.Clamp01(Math.Min(GVars.m_clock - half, 1 - half - GVars.m_clock) / half);
		G.m_sunLight = Mathf.Lerp(G.m_sunLightNight, G.m_sunLightDay, day);
	}
}
