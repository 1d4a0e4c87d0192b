/*
 * Gives monsters their behaviour on top of the base unit step. While alive, each Update picks a
 * target, updates aggressivity, reruns pathfinding every m_pfPeriod seconds, faces the target or
 * the direction of motion and attacks, then runs the base physics. Pathfinding leaves a heading in
 * m_pfDir and a blocking cell in m_pfFirstBlock, which AttackIFP digs into. Hits spread
 * aggressivity; death drops loot.
 */
using UnityEngine;

/// <summary>
/// Base of every monster: aggressivity, pathfinding toward its target, attacks and loot.
/// </summary>
public class CUnitMonster : CUnit
{
	protected CUDescMonster m_uDescMonster;
	protected Vector2 m_pfDir;
	protected bool m_isAggressive;
	protected CUnit m_target;
	protected float m_lastJumpTime;
	/// <summary>
	/// Once aggressive, a night-spawned monster never calms down with distance.
	/// </summary>
	internal bool m_isNightSpawn;

	float m_lastPfTime = float.MinValue;
	bool m_lastPfSuccessful = true;
	Vector2 m_pfFirstBlock;

	public CUnitMonster(CUDesc uDesc, Vector2 pos)
		: base(uDesc, pos)
	{
		m_uDescMonster = uDesc as CUDescMonster;
		m_target = G.m_player;
		m_lookingDirection = Random.value < 0.5f ? Vector2.left : Vector2.right;
	}

	public CUDescMonster UDescMonster
	{
		get { return m_uDescMonster; }
	}

	public bool IsAggressive()
	{
		return m_isAggressive;
	}

	public bool IsLastPathfindSuccessful()
	{
		return m_lastPfSuccessful;
	}

	internal void SetTarget(CUnit target)
	{
		m_target = target;
	}

	public override float GetHpMax()
	{
		// Difficulty outside the table uses the nearest entry. This also runs from the base
		// constructor before m_uDescMonster is set, so it reads m_uDesc.
		return m_uDesc.m_hpMax * G.m_monstersHpMult[Mathf.Clamp(GVars.m_difficulty, 0, G.m_monstersHpMult.Length - 1)];
	}

	public void SetAggressiveAndPropagate(bool aggressive)
	{
		m_isAggressive = aggressive;
		for (int i = 0; i < G.m_units.Count; i++)
		{
			CUnitMonster m = G.m_units[i] as CUnitMonster;
			// The state is set before recursing and only monsters in the other state are visited,
			// so each flips once and the spread ends; it chains from monster to monster beyond
			// this one's radius. Bosses are skipped.
			if (m != null && m != this && !(m is CUnitBoss) && m.IsAlive() && m.m_isAggressive != aggressive &&
				(m.PosCenter - PosCenter).sqrMagnitude < G.m_distAggressivePropagate * G.m_distAggressivePropagate)
				m.SetAggressiveAndPropagate(aggressive);
		}
	}

	public override bool Update()
	{
		if (IsAlive() && G.m_player != null)
		{
			// A dead player stays the target; any other dead or missing target is replaced by the
			// player.
			if (m_target == null || (!m_target.IsAlive() && m_target != G.m_player))
				m_target = G.m_player;

			UpdateAggressivity();
			if (G.m_simuTime > m_lastPfTime + m_uDescMonster.m_pfPeriod)
			{
				m_lastPfTime = G.m_simuTime;
				UpdatePathfinding();
			}

			if (m_isAggressive)
				m_lookingDirection = m_target.PosCenter - PosCenter;
			else if (m_speed.x != 0)
				m_lookingDirection = new Vector2(Mathf.Sign(m_speed.x), 0);

			CAttackDesc attack = m_uDescMonster.m_attackDesc;
			AttackIFP(attack != null && m_target.IsAlive() && (m_target.PosCenter - PosCenter).magnitude < attack.m_range);
		}

		bool res = base.Update();
		if (!IsAlive())
			return G.m_simuTime < GetDeathTime() + m_uDescMonster.m_deathDuration;
		return res;
	}

	public void Draw(Vector2 pos, CTile anim, float frame)
	{
		// Corpses fade out during the last 2 seconds of their death duration
		float alpha = IsAlive() ? 1 : Mathf.Clamp01((GetDeathTime() + m_uDescMonster.m_deathDuration - G.m_simuTime) / 2);
		DrawMonster(pos, anim, frame, alpha);
	}

	protected virtual void DrawMonster(Vector2 pos, CTile defaultAnim, float frame, float alpha)
	{
		CMesh<CMeshSprite>.Get("Units").DrawTile(defaultAnim, frame, pos, m_lookingDirection.x < 0, 0, 1, alpha);
	}

	//============================================================
	// Aggressivity: sight, sound, silence distance; invisibility hides the player
	//============================================================

	protected virtual void UpdateAggressivity()
	{
		if (m_target is CUnitDefense)
		{
			m_isAggressive = true;
			return;
		}
		CUnitPlayer p = G.m_player;
		if (!p.IsAlive() || SGame.Cinematic)
		{
			m_isAggressive = false;
			return;
		}
		float dist = (p.PosCenter - PosCenter).magnitude;
		// An invisible player never raises aggressivity and keeps it only within the silence
		// distance. A calm monster wakes on proximity, on a sound within the last 0.5 seconds in
		// hearing range, or on a clear sight line, taken as a zero result from the segment test.
		if (p.IsInvisible())
			m_isAggressive = m_isAggressive && dist < G.m_distAggressiveSilence;
		else if (m_isAggressive)
			m_isAggressive = m_isNightSpawn || dist < G.m_distStopFollowing;
		else if (dist < G.m_distAggressiveSilence
			|| (dist < G.m_distAggressiveSound && G.m_simuTime < p.GetLastTimeMadeSound() + 0.5f)
			|| (dist < G.m_distAggressiveVision && SMiscCols.CheckCol_SegmentGround(PosCenter, p.PosCenter, true) == Vector2.zero))
			SetAggressiveAndPropagate(true);
	}

	//============================================================
	// Pathfinding
	//============================================================

	protected virtual void UpdatePathfinding()
	{
		m_pfFirstBlock = Vector2.zero;
		if (!m_isAggressive)
		{
			// Wander
			m_lastPfSuccessful = true;
			if (m_pfDir == Vector2.zero || Random.value < 0.1f)
				m_pfDir = Random.value < 0.3f ? Vector2.zero : new Vector2(Random.Range(-1f, 1f), Random.Range(-0.3f, 0.3f));
			return;
		}
		Vector2 firstBlock;
		int2 next = SSingleton<SWorld_PF>.Inst.GetPath(this, m_target.PosCenter, out firstBlock);
		// int2.negative means no path: the monster heads straight for the target, or away from it
		// when m_goAwayIfNoPf is set.
		m_lastPfSuccessful = next != int2.negative;
		Vector2 toTarget = m_target.PosCenter - PosCenter;
		if (!m_lastPfSuccessful)
			m_pfDir = (m_uDescMonster.m_goAwayIfNoPf ? -toTarget : toTarget).normalized;
		else if (next == new int2(PosCenter))
			m_pfDir = toTarget;
		else
		{
			// Aims at the centre of the next path cell and keeps the path's first block for
			// digging.
			m_pfDir = (Vector2)next + Vector2.one * 0.5f - PosCenter;
			m_pfFirstBlock = firstBlock;
		}
	}

	//============================================================
	// Attack: the target when near, otherwise the first block of the path
	//============================================================

	protected virtual void AttackIFP(bool isNearPlayer)
	{
		CAttackDesc a = m_uDescMonster.m_attackDesc;
		// Calm monsters never attack, and one cooldown covers both attacking and digging.
		if (!m_isAggressive || a == null || G.m_simuTime <= m_lastFireTime + a.m_cooldown)
			return;

		if (isNearPlayer && SMiscCols.CheckCol_SegmentGround(PosCenter, m_target.PosCenter, true) == Vector2.zero)
		{
			m_lastFireTime = G.m_simuTime;
			SMisc.PlaySound(a.m_sound, PosCenter);
			if (a.m_bulletDesc != null)
			{
				for (int i = 0; i < Mathf.Max(1, a.m_nbAttacks); i++)
					SSingleton<SBullets>.Inst.FireBullet(a, this, PosFire, m_target.PosCenter);
			}
			else
			{
				m_target.Push((m_target.PosCenter - PosCenter).normalized * a.m_knockbackTarget);
				// Armor is subtracted here with a floor of 1: damage 10 against armor 12 still
				// deals 1.
				m_target.Damage(Mathf.Max(1, a.m_damage - m_target.GetArmor()), this, true);
			}
			OnFire();
		}
		else if (m_pfFirstBlock != Vector2.zero && (m_pfFirstBlock - PosCenter).magnitude < 1.2f + 0.5f * m_uDesc.m_size.x)
		{
			m_lastFireTime = G.m_simuTime;
			// Digs only when the blocking cell is within 1.2 plus half the width; damage 4 with 3
			// attacks takes 12 HP from the cell, and OnFire is not called.
			SSingleton<SWorld>.Inst.DoDamageToCell(new int2(m_pfFirstBlock), (ushort)(a.m_damage * Mathf.Max(1, a.m_nbAttacks)), 1, false);
		}
	}

	protected virtual void OnFire()
	{
	}

	//============================================================
	// Hit and death
	//============================================================

	protected override void OnHit(CUnit attacker)
	{
		SGame.Mode.OnMonsterHit(this);
		if (IsAlive())
			SetAggressiveAndPropagate(true);
		base.OnHit(attacker);
	}

	protected override void OnDeath(CUnit attacker)
	{
		m_pfDir = Vector2.zero;
		if (m_uDescMonster.m_loot != null)
			for (int i = 0; i < m_uDescMonster.m_loot.Length; i++)
			{
				CStack s = m_uDescMonster.m_loot[i];
				// Each loot stack is rolled on its own, so several stacks or none may drop.
				if (s.m_item != null && Random.value < s.m_probability)
					SSingleton<SItems>.Inst.CreatePickup(s.m_item, s.m_nb, PosCenter);
			}
		if (!G.m_unitsAlreadyKilled.Contains(m_uDesc))
			G.m_unitsAlreadyKilled.Add(m_uDesc);
		base.OnDeath(attacker);
	}
}
