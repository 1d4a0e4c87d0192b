/*
 * Keeps the shared unit list G.m_units. Units are created by constructing their desc's class, and
 * the player is recorded as G.m_player when spawned. Each simulation step updates every unit and
 * drops those whose Update returns false. It then removes monsters and defenses far from the
 * player, may spawn one monster at random, and every 0.2 s of simulation time spawns a defense
 * unit for each defense item cell in range. FillSpawnPool must fill SUnits_SpawnPool before
 * GetUnitToSpawn picks a desc. Save writes the player and live monsters, and Load rebuilds the
 * list from that record.
 */
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

/// <summary>
/// Updates the units, spawns and unspawns monsters and defenses around the player, and saves them.
/// </summary>
public class SUnits : SSingleton<SUnits>
{
	/// <summary>
	/// The monster caps count only live, non-boss monsters inside the unspawn box.
	/// </summary>
	const int m_nbMonstersMaxDay = 6;
	const int m_nbMonstersMaxNight = 20;
	/// <summary>
	/// A rate per second, since it is multiplied by the step length: with a step of 0.02 s the
	/// chance per step is 0.004.
	/// </summary>
	const float m_daySpawnFrequency = 0.2f;

	/// <summary>
	/// Starting at float.MinValue makes the first simulation step scan for defenses.
	/// </summary>
	float m_lastDefensesScanTime = float.MinValue;

	//============================================================
	// Spawning
	//============================================================

	public CUnit SpawnUnit(CUDesc uDesc, Vector2 pos)
	{
		// The desc's class must have a constructor taking (CUDesc, Vector2); Activator throws
		// otherwise.
		CUnit unit = (CUnit)Activator.CreateInstance(uDesc.m_unitClass, uDesc, pos);
		G.m_units.Add(unit);
		if (unit is CUnitPlayer)
			G.m_player = unit as CUnitPlayer;
		return unit;
	}

	/// <summary>
	/// Spawns a monster on the spawn ring around the player; the desc comes from the spawn pool
	/// when not given. By day only in water or caves. Null when no place was found.
	/// </summary>
	public static CUnitMonster SpawnMonster(bool isNight, CUnit target = null, CUDesc uDesc = null)
	{
		if (G.m_player == null)
			return null;
		if (uDesc == null)
		{
			// The pool is rebuilt from the player's row on every call, so it follows the player's
			// altitude.
			FillSpawnPool(G.m_player.PosCell.y);
			uDesc = SUnits_SpawnPool.GetUnitToSpawn(isNight);
			if (uDesc == null)
				return null;
		}
		Vector2 pos;
		// Fish need water; other monsters by day need a cave cell, meaning one with a background
		// surface.
		if (!FindSpawnPos(uDesc is CUDescFish, !isNight, out pos))
			return null;
		CUnitMonster m = Inst.SpawnUnit(uDesc, pos) as CUnitMonster;
		if (m != null)
		{
			m.m_isNightSpawn = isNight;
			if (target != null)
				m.SetTarget(target);
			// Night spawns and spawns given a target are made aggressive, and this spreads to
			// others.
			if (isNight || target != null)
				m.SetAggressiveAndPropagate(true);
		}
		return m;
	}

	static bool FindSpawnPos(bool inWater, bool inCave, out Vector2 pos)
	{
		Vector2 d = G.m_distMonstersSpawn;
		// Up to 16 random tries on the border of the box of half-size d around the player. With d
		// = (20, 12) the offset is (±20, any y in −12..12) or (any x in −20..20, ±12).
		for (int i = 0; i < 16; i++)
		{
			Vector2 offset = UnityEngine.Random.value < 0.5f
				? new Vector2(UnityEngine.Random.value < 0.5f ? -d.x : d.x, UnityEngine.Random.Range(-d.y, d.y))
				: new Vector2(UnityEngine.Random.Range(-d.x, d.x), UnityEngine.Random.value < 0.5f ? -d.y : d.y);
			int2 c = new int2(G.m_player.Pos + offset);
			// The two-cell margin keeps the lookup of the cell above, c.y + 1, inside the grid.
			if (!SWorld.GridRectM2.Contains((Vector2)c))
				continue;
			CCell cell = SWorld.Grid[c.x, c.y];
			if (!cell.IsPassable() || cell.IsLava() || !SWorld.Grid[c.x, c.y + 1].IsPassable())
				continue;
			// A cell with more than 0.4 water counts as water and must match inWater.
			if ((cell.m_water > 0.4f) != inWater || (inCave && !inWater && !cell.HasBgSurface()))
				continue;
			// Centred in x and just above the floor of the cell.
			pos = new Vector2(c.x + 0.5f, c.y + 0.01f);
			return true;
		}
		pos = Vector2.zero;
		return false;
	}

	/// <summary>
	/// The monsters of the zone at altitude y.
	/// </summary>
	static void FillSpawnPool(int y)
	{
		SUnits_SpawnPool.Reset();
		// Bands are checked from the top down. For example y = 650 falls in the 580 band and gets
		// bat2, dweller2, fish2 and hound1. The 700 band adds its bats and dwellers only at night.
		if (y >= 900)
			SUnits_SpawnPool.Add(GUnits.birdBomb4, GUnits.birdParticle5, GUnits.bat3);
		else if (y >= 700)
		{
			SUnits_SpawnPool.Add(GUnits.firefly1, GUnits.hound1, GUnits.fish2);
			if (SGame.IsNight())
				SUnits_SpawnPool.Add(GUnits.bat2, GUnits.dweller2);
		}
		else if (y >= 580)
			SUnits_SpawnPool.Add(GUnits.bat2, GUnits.dweller2, GUnits.fish2, GUnits.hound1);
		else if (y >= 437)
			SUnits_SpawnPool.Add(GUnits.hound3, GUnits.bat3, GUnits.dweller3, GUnits.fish3);
		else if (y >= 360)
			SUnits_SpawnPool.Add(GUnits.fish3, GUnits.shark4, GUnits.bat3);
		else if (y >= 270)
			SUnits_SpawnPool.Add(GUnits.antClose4, GUnits.birdBomb4, GUnits.dweller3);
		else
			SUnits_SpawnPool.Add(GUnits.groundParticle5, GUnits.birdParticle5, GUnits.antClose4);
	}

	public void SpawnBosses()
	{
		// Each call spawns one unit per boss desc, one cell above the bottom centre of its home
		// zone.
		foreach (CUDesc uDesc in GUnits.m_dicoUDescs.Values)
		{
			CUDescBoss boss = uDesc as CUDescBoss;
			if (boss != null)
				SpawnUnit(boss, new Vector2(boss.m_zoneHome.center.x, boss.m_zoneHome.yMin + 1));
		}
	}

	//============================================================
	// Queries
	//============================================================

	public static bool IsThereABossAggressive()
	{
		for (int i = 0; i < G.m_units.Count; i++)
		{
			CUnitBoss boss = G.m_units[i] as CUnitBoss;
			if (boss != null && boss.IsAlive() && boss.IsAggressive())
				return true;
		}
		return false;
	}

	public bool IsUnitInCell(int2 cell)
	{
		Rect r = new Rect(cell.x, cell.y, 1, 1);
		for (int i = 0; i < G.m_units.Count; i++)
		{
			CUnit u = G.m_units[i];
			// Defenses are skipped, so a cell holding only a defense counts as free of units.
			if (u != null && u.IsAlive() && !(u is CUnitDefense) && u.GetRectCol().Overlaps(r))
				return true;
		}
		return false;
	}

	/// <summary>
	/// The defense unit of a cell, created at once if the cell holds a defense item but has none yet.
	/// </summary>
	public CUnitDefense GetUnitDefenseInCell(int2 cell)
	{
		for (int i = 0; i < G.m_units.Count; i++)
		{
			CUnitDefense d = G.m_units[i] as CUnitDefense;
			if (d != null && d.IsAlive() && d.PosCell == cell)
				return d;
		}
		// Spawns the defense unit at once when the scan has not yet made it.
		if (SWorld.Grid[cell.x, cell.y].GetContent() is CItem_Defense)
			return SpawnDefense(cell);
		return null;
	}

	// The item is bound at once: the unit is drawn before its first update
	CUnitDefense SpawnDefense(int2 cell)
	{
		CUnitDefense d = (CUnitDefense)SpawnUnit(GUnits.defense, new Vector2(cell.x + 0.5f, cell.y));
		d.m_item = SWorld.Grid[cell.x, cell.y].GetContent() as CItem_Defense;
		return d;
	}

	/// <summary>
	/// Damages the units in a disc, except unitExcluded, and pushes them away from the centre. The
	/// arc (degrees) limits the hit when limitToArc. Player-side units are the player and the
	/// defenses; groundOnly spares flying monsters.
	/// </summary>
	public static void DoDamageAOE(Vector2 center, float radius, float damage, CUnit unitExcluded = null, float knockback = 0,
		bool damagePlayerSide = true, bool damageMonsters = true, bool groundOnly = false,
		float angleMinDeg = float.MinValue, float angleMaxDeg = float.MaxValue, bool limitToArc = false)
	{
		for (int i = 0; i < G.m_units.Count; i++)
		{
			CUnit u = G.m_units[i];
			if (u == null || u == unitExcluded || !u.IsAlive())
				continue;
			// Monsters are governed by damageMonsters and every other unit by damagePlayerSide.
			// Birds are spared when groundOnly is set.
			if ((u is CUnitMonster ? !damageMonsters : !damagePlayerSide) || (groundOnly && u is CUnitBird))
				continue;
			Vector2 diff = u.PosCenter - center;
			if (diff.sqrMagnitude > radius * radius)
				continue;
			if (limitToArc)
			{
				float angle = Mathf.Atan2(diff.y, diff.x) * Mathf.Rad2Deg;
				// Repeat maps the angle into [min, min + 360), so a hit must lie counter-clockwise
				// from min and no further than max. With min −45 and max 45, an angle of −10 gives
				// −10 and is hit; an angle of 100 gives 100 and is skipped.
				if (angleMinDeg + Mathf.Repeat(angle - angleMinDeg, 360) > angleMaxDeg)
					continue;
			}
			u.Push(diff.normalized * knockback);
			// Armor never lowers the damage below 1: damage 5 against armor 8 still deals 1.
			u.Damage(Mathf.Max(1, damage - u.GetArmor()), null, true);
		}
	}

	//============================================================
	// Update
	//============================================================

	protected override void OnUpdateSimu()
	{
		for (int i = 0; i < G.m_units.Count; i++)
		{
			if (G.m_units[i] == null || !G.m_units[i].Update())
			{
				// Stepping back re-checks the unit that shifted into slot i.
				G.m_units.RemoveAt(i);
				i--;
			}
		}

		if (G.m_player == null || !G.m_player.IsAlive() || SGame.Cinematic)
			return;

		Vector2 playerPos = G.m_player.Pos;
		int nbMonsters = 0;
		// Walking backwards lets RemoveAt run without skipping units. Defenses unspawn by straight
		// distance, monsters by the box, and bosses never.
		for (int i = G.m_units.Count - 1; i >= 0; i--)
		{
			CUnit u = G.m_units[i];
			Vector2 diff = u.Pos - playerPos;
			if (u is CUnitDefense)
			{
				if (diff.magnitude > G.m_distDefensesUnspawn)
					G.m_units.RemoveAt(i);
			}
			else if (u is CUnitMonster && !(u is CUnitBoss))
			{
				if (Mathf.Abs(diff.x) > G.m_distMonstersUnspawn.x || Mathf.Abs(diff.y) > G.m_distMonstersUnspawn.y)
					G.m_units.RemoveAt(i);
				else if (u.IsAlive())
					nbMonsters++;
			}
		}

		// Monsters: a low rate by day, the difficulty's rate at night (none in peaceful)
		bool night = SGame.IsNight();
		if (night && GVars.m_difficulty >= 0)
		{
			// The difficulty indexes the rate table, clamped to its last entry: difficulty 5 with
			// 3 entries uses index 2.
			float freq = G.m_nightSpawnFrequency[Mathf.Min(GVars.m_difficulty, G.m_nightSpawnFrequency.Length - 1)];
			if (nbMonsters < m_nbMonstersMaxNight && UnityEngine.Random.value < freq * G.m_simuDeltaTime)
				SpawnMonster(true);
		}
		else if (!night && nbMonsters < m_nbMonstersMaxDay && UnityEngine.Random.value < m_daySpawnFrequency * G.m_simuDeltaTime)
			SpawnMonster(false);

		// Defenses: one unit per defense item cell near the player
		if (G.m_simuTime > m_lastDefensesScanTime + 0.2f)
		{
			m_lastDefensesScanTime = G.m_simuTime;
			// Cells that already have a defense unit, dead or alive, get no second one.
			HashSet<int2> cells = new HashSet<int2>();
			for (int i = 0; i < G.m_units.Count; i++)
				if (G.m_units[i] is CUnitDefense)
					cells.Add(G.m_units[i].PosCell);
			int r = (int)G.m_distDefensesSpawn;
			int2 p = G.m_player.PosCell;
			// The square scan stays one cell inside the grid. Only cells whose bottom centre lies
			// within the spawn distance are kept.
			for (int x = Mathf.Max(1, p.x - r); x <= Mathf.Min(G.m_gs.x - 2, p.x + r); x++)
				for (int y = Mathf.Max(1, p.y - r); y <= Mathf.Min(G.m_gs.y - 2, p.y + r); y++)
				{
					int2 c = new int2(x, y);
					if (SWorld.Grid[x, y].GetContent() is CItem_Defense && !cells.Contains(c) &&
						((Vector2)c + new Vector2(0.5f, 0) - playerPos).magnitude <= G.m_distDefensesSpawn)
						SpawnDefense(c);
				}
		}
	}

	//============================================================
	// Save / load / clean
	//============================================================

	public void Save(BinaryWriter w)
	{
		List<CUnit> units = new List<CUnit>();
		// The player is written first, and only while still in the list. Defenses are not written;
		// the scan rebuilds them from the grid.
		if (G.m_player != null && G.m_units.Contains(G.m_player))
			units.Add(G.m_player);
		for (int i = 0; i < G.m_units.Count; i++)
			if (G.m_units[i] is CUnitMonster && G.m_units[i].IsAlive())
				units.Add(G.m_units[i]);

		// Record layout: an int count, then per unit its desc id, x, y and hp. Load reads the id
		// back with ReadInt16.
		w.Write(units.Count);
		for (int i = 0; i < units.Count; i++)
		{
			w.Write(units[i].UDesc.m_id);
			w.Write(units[i].Pos.x);
			w.Write(units[i].Pos.y);
			w.Write(units[i].GetHp());
		}
	}

	public void Load(BinaryReader r)
	{
		G.m_units.Clear();
		int count = r.ReadInt32();
		for (int i = 0; i < count; i++)
		{
			short id = r.ReadInt16();
			Vector2 pos = new Vector2(r.ReadSingle(), r.ReadSingle());
			float hp = r.ReadSingle();
			CUDesc uDesc;
			// An unknown id is skipped, but its fields have already been read, so the stream stays
			// aligned.
			if (GUnits.m_dicoUDescs.TryGetValue(id, out uDesc))
				SpawnUnit(uDesc, pos).m_hp = hp;
		}
	}

	public void CleanAll()
	{
		// Also clears the kill record and the spawn pool, so nothing carries over to the next
		// game.
		G.m_units.Clear();
		G.m_unitsAlreadyKilled.Clear();
		SUnits_SpawnPool.Reset();
	}
}
