/*
 * Base for bosses bound to three zones in their description: home, detect and pursuit. Aggression
 * starts when the player enters the detect zone. It ends when the player is outside pursuit and no
 * hit has landed for 5 s, or when the player is dead. While calm the boss walks back to the home
 * zone centre and stops moving inside it. Once per simulated minute it kills itself if another
 * living boss shares its description.
 */
using System;
using UnityEngine;


public class CUnitBoss : CUnitMonster
{
	// ==========
	// DATA
	// ==========

	protected CUDescBoss m_uDescBoss;

	// ==========
	// DATA TEMP
	// ==========

	protected CUnitDefense m_lastDefenseAttacker;
	protected int2 m_lastPFBlockingCell = int2.negative;
	protected float m_lastTimeHit = float.MinValue;
	protected float m_isGoingBackHomeTime = -1f;

	// ======
	// PUBLIC
	// ======

	public CUnitBoss(CUDesc uDesc, Vector2 pos) : base(uDesc, pos)
	{
		m_uDescBoss = m_uDesc as CUDescBoss;
	}

	public override bool CanMove()
	{
		return m_isAggressive || !m_uDescBoss.m_zoneHome.Contains(Pos);
	}

	public override bool Update()
	{
		if (G.m_debug && G.m_debugUnits)
		{
			SMisc.DrawRect(m_uDescBoss.m_zoneHome, Color.red, 0);
			SMisc.DrawRect(m_uDescBoss.m_zoneDetect, Color.red, 0);
			SMisc.DrawRect(m_uDescBoss.m_zonePursuit, Color.red, 0);
		}

		// check if duplicated boss
		if((int)(GVars.m_simuTimeD/60d) != (int)((GVars.m_simuTimeD-G.m_simuDeltaTimeD)/60d))
			for(int i = 0; i < G.m_units.Count; i++)
				if(G.m_units[i] != null && G.m_units[i] is CUnitBoss && ((CUnitBoss)G.m_units[i]).m_uDescBoss == m_uDescBoss && G.m_units[i] != this && G.m_units[i].IsAlive())
				{
					// Runs only on the step where the whole minute of simulation time changes, for
					// example from 119.98 s to 120.01 s.
					Debug.LogWarning("- Duplicated boss detected! Remove one: ("+this+")");
					// Negative HP marks this copy dead, and base.Update is skipped for this step.
					m_hp = -1f;
					return false;
				}

		return base.Update();
	}

	// =======
	// PRIVATE
	// =======

	// HIT / DAMAGE

	protected override void OnHit(CUnit attacker)
	{
		if (attacker is CUnitDefense)
			m_lastDefenseAttacker = attacker as CUnitDefense;

		// Read by UpdateAggressivity to keep the boss aggressive for 5 s after a hit.
		m_lastTimeHit = G.m_simuTime;

		base.OnHit(attacker);
	}

	// ============
	// PATHFINDING
	// ============

	// UPDATE

	override protected void UpdatePathfinding()
	{
		// While calm inside the home zone, m_pfDir keeps its previous value.
		if(m_isAggressive)
			m_pfDir = m_target.PosCenter - PosCenter;
		else if(!m_uDescBoss.m_zoneHome.Contains(Pos))
			m_pfDir = m_uDescBoss.m_zoneHome.center - PosCenter;
	}

	override protected void UpdateAggressivity()
	{
		if (m_uDescBoss.m_zoneDetect.Contains(G.m_player.Pos) && !SGame.Cinematic)
		{
			m_isAggressive = true;
			m_isGoingBackHomeTime = -1;
		}
		// Parsed as (outside pursuit && 5 s since the last hit) || player dead.
		if (!m_uDescBoss.m_zonePursuit.Contains(G.m_player.Pos) && G.m_simuTime > m_lastTimeHit + 5f || !G.m_player.IsAlive())
		{
			m_isAggressive = false;
			// Starts a 20 s window. Inside it, aggression is dropped on the next check unless the
			// player stands in the detect zone.
			m_isGoingBackHomeTime = G.m_simuTime;
		}

		// to help player if he is attacked in boss area
		if (m_isAggressive && !m_uDescBoss.m_zoneDetect.Contains(G.m_player.Pos) && m_isGoingBackHomeTime > 0 && G.m_simuTime < m_isGoingBackHomeTime + 20)
			m_isAggressive = false;
	}
}
