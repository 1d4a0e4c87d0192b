/*
 * A walking boss that bobs as it is drawn and pushes sideways toward its pathfinding direction.
 * While aggressive it attacks defense units. It breaks the cell it is stuck against, strikes
 * defenses in contact, and shoots the nearest in-range defense it can see. All of these share one
 * 0.2 s cooldown.
 */
using UnityEngine;
using System;


public class CUnitBossBalrog : CUnitBoss
{
	// =========
	// PROPERTIES
	// =========
	public override Vector2 PosFire
	{ get { return new Vector2(m_pos.x + (m_lookingDirection.x > 0 ? 1f : -1f), m_pos.y + 4); } }
	
	// ======
	// PUBLIC
	// ======
	
	public CUnitBossBalrog(CUDesc uDesc, Vector2 pos) : base(uDesc, pos)
	{
	}

	public override bool Update()
	{
		return base.Update();
	}
	
	// =======
	// PRIVATE
	// =======
	
	// DRAW

	protected override void DrawMonster(Vector2 pos, CTile defaultAnim, float frame, float alpha)
	{
		float animFrame = 5f * (Time.time + 10 * GetRand());
		// animFrame advances 5 per second, offset per unit. The sprite sits 2.7 up and bobs by 0.05,
		// but stays still once dead.
		pos += Vector2.up * (2.7f + 0.05f*Mathf.Cos(Mathf.PI*animFrame)*(IsAlive()?1:0));
		// The passed frame is ignored, and the time-based frame is truncated so the tiles step.
		CMesh<CMeshSprite>.Get("Units").DrawTile(defaultAnim, (int)animFrame, pos, m_lookingDirection.x < 0, 0, 2, alpha);
	}

	// =============
	// UPDATE MOVING
	// =============

	protected override void UpdateMoveForces()
	{
		base.UpdateMoveForces();

		// Example: a calm boss pushes 50 × 1.5 = 75 per second. Its speed cap drops to 0.67 of the
		// maximum in water.
		float walkForce = m_isAggressive && m_pfDir != Vector2.zero ? 1f : 1.5f;
		if (m_pfDir.x > 0.05f && m_speed.x < m_uDesc.m_speedMax*(m_isInWater?0.67f:1f)) // go right
			m_forces.x += 50f * G.m_simuDeltaTime * walkForce;
		else if (m_pfDir.x < -0.05f && m_speed.x > -m_uDesc.m_speedMax*(m_isInWater ? 0.67f : 1f)) // go left
			m_forces.x -= 50f * G.m_simuDeltaTime * walkForce;
	}

	// ATTACK

	override protected void AttackIFP(bool isNearPlayer)
	{
		base.AttackIFP(isNearPlayer);
		CAttackDesc attackDesc = m_uDescBoss.m_attackDesc;

		// destroy blocking blocks
		if (m_isAggressive && G.m_simuTime > m_lastFireTime + 0.2f && m_lastCollisionBlock != int2.negative && m_speed.magnitude < 1)
		{
			// Only when nearly still against a recorded blocking cell, which takes 15× the attack
			// damage. Resetting the fire time here also skips the ranged attack below during this
			// step.
			m_lastFireTime = G.m_simuTime;
			float damage = attackDesc.m_damage * 15;
			SWorld.Inst.DoDamageToCell(m_lastCollisionBlock, (ushort)damage, 1, true);
		}

		if (m_isAggressive && G.m_simuTime > m_lastFireTime + 0.2f)
		{
			// find target
			int2 targetCell = int2.negative;

			// - check defense last attacked
			if (m_lastDefenseAttacker != null && m_lastDefenseAttacker.IsAlive())
			{
				// This is only a fallback. Any visible in-range defense found by the loop replaces
				// it, because targetDistanceMin starts at MaxValue.
				if ((m_lastDefenseAttacker.Pos - Pos).magnitude < attackDesc.m_range)
					targetCell = m_lastDefenseAttacker.PosCell;
			}
			
			// - find other 
			bool hasAttacked = false;
			float targetDistanceMin = float.MaxValue;
			for (int i = 0; i < G.m_units.Count; i++)
			{
				CUnitDefense u = G.m_units[i] as CUnitDefense;
				if (u != null && u.IsAlive())
				{
					// - near attack (contact)
					float distSq = (u.PosCenter - PosFire).sqrMagnitude;
					// Contact means within 1 unit of the fire point or overlapping colliders.
					// Every such defense takes 5× damage in the same step.
					if (distSq < 1 || GetRectCol().Overlaps(u.GetRectCol()))
					{
						u.Damage(attackDesc.m_damage * 5, this, true);
						hasAttacked = true;
					}
					// - long range attack
					if (distSq < targetDistanceMin && distSq < attackDesc.m_range * attackDesc.m_range && SMiscCols.CheckCol_SegmentGround(PosFire, u.PosCenter) == Vector2.zero)
					{
						// Squared distances are compared with the squared range, so a range of 10
						// gives 100. A zero result from the segment check means no ground lies
						// between the fire point and the defense.
						targetDistanceMin = distSq;
						targetCell = u.PosCell;
					}
				}
			}

			// fire
			if (targetCell != int2.negative)
			{
				// Aims at the centre of the target cell.
				SBullets.Inst.FireBullet(attackDesc, this, PosFire, (Vector2)targetCell + Vector2.one * 0.5f);
				hasAttacked = true;
			}

			// Cooldown and sound apply only when something was hit or fired at.
			if (hasAttacked)
			{
				m_lastFireTime = G.m_simuTime;
				SMisc.PlaySound(attackDesc.m_sound, PosCenter);
			}
		}
	}
}
