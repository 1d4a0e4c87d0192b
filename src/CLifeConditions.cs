/*
 * Holds the altitude, light, water, grass and lava ranges that growth needs on cell (i, j). Cell j
 * is the ground cell and j + 1 is the cell above it. The grass check needs open space above; the
 * plant check needs an empty cell above, or one holding the same plant. Both reject burning cells.
 */
using UnityEngine;

public class CLifeConditions
{
	/// <summary>
	/// Altitude is the row index j, with both bounds inclusive.
	/// </summary>
	public int m_altMin;
	public int m_altMax;
	/// <summary>
	/// Light bounds are between 0 and 1, compared against the cell's light divided by 255.
	/// </summary>
	public float m_lightMin;
	public float m_lightMax;
	public float m_waterAboveMin;
	public float m_waterAboveMax;
	public float m_waterInMineralMin;
	public float m_waterInMineralMax;
	public bool m_nograss;
	public bool m_grass;
	public bool m_isLavaPlant;
	public CItem_Mineral[] m_minerals;

	/// <summary>
	/// With the defaults, almost any cell with up to 10 water above it and at most 1 in the ground
	/// passes.
	/// </summary>
	public CLifeConditions(int altMin = 0, int altMax = 1024, float lightMin = 0, float lightMax = 1, float waterAboveMin = 0, float waterAboveMax = 10,
						   float waterInMineralMin = 0, float waterInMineralMax = 1, bool okIfNoGrass = true, bool okIfGrass = true, bool isLavaPlant = false, params CItem_Mineral[] minerals)
	{
		m_altMin = altMin;
		m_altMax = altMax;
		m_lightMin = lightMin;
		m_lightMax = lightMax;
		m_waterAboveMin = waterAboveMin;
		m_waterAboveMax = waterAboveMax;
		m_waterInMineralMin = waterInMineralMin;
		m_waterInMineralMax = waterInMineralMax;
		// These flags say whether ground without grass, or with grass, is acceptable.
		m_nograss = okIfNoGrass;
		m_grass = okIfGrass;
		m_minerals = minerals;
		m_isLavaPlant = isLavaPlant;
	}

	public bool CheckConditionsForGrass(int i, int j)
	{
		CCell[,] grid = SWorld.Grid; // Because we loop on this
		return grid[i, j + 1].IsPassable()
			&& j >= m_altMin && j <= m_altMax
			&& grid[i, j + 1].m_light / 255f >= m_lightMin && grid[i, j + 1].m_light / 255f <= m_lightMax
			&& grid[i, j + 1].m_water >= m_waterAboveMin && grid[i, j + 1].m_water <= m_waterAboveMax
			&& grid[i, j].m_water >= m_waterInMineralMin && grid[i, j].m_water <= m_waterInMineralMax
			&& !grid[i, j].HasFlag(CCell.Flag_IsBurning);
	}

	public bool CheckConditionsForPlant(int i, int j, CItem_Plant plant, bool checkLava = false)
	{
		CCell[,] grid = SWorld.Grid; // Because we loop on this
		// A cell above that already holds this plant still passes, so existing plants can be
		// checked again.
		return (grid[i, j + 1].m_contentId == 0 || grid[i, j + 1].m_contentId == plant.m_id)
			&& j >= m_altMin && j <= m_altMax
			&& grid[i, j + 1].m_light / 255f >= m_lightMin && grid[i, j + 1].m_light / 255f <= m_lightMax
			&& grid[i, j + 1].m_water >= m_waterAboveMin && (!checkLava || grid[i, j + 1].IsLava() == m_isLavaPlant)
			&& grid[i, j + 1].m_water <= m_waterAboveMax
			&& grid[i, j].m_water >= m_waterInMineralMin && grid[i, j].m_water <= m_waterInMineralMax
			&& (grid[i, j].HasGrass() ? m_grass : m_nograss)
			&& !grid[i, j].HasFlag(CCell.Flag_IsBurning);
	}
}
