/*
 * A flying monster built on CUnitMonster: every simulation step it adds a flapping lift force,
 * water diving and swimming forces and horizontal steering on top of the base forces. When not
 * aggressive it switches between flying and resting on the ground using one signed timer. The
 * birdBomb4 variant kills itself when it fires, and its death deals area damage to world cells and
 * to units.
 */
using UnityEngine;
using System;


public class CUnitBird : CUnitMonster
{
	/// <summary>
	/// Signed phase timer: positive values count flight time and negative values count rest time.
	/// The int overload of Random.Range gives 0 to 9, and a 0 start counts as flying because
	/// Mathf.Sign(0) returns 1.
	/// </summary>
	private float m_flyDuration = UnityEngine.Random.Range(0, 10); // 0 -> 10 (secs)

	// ======
	// PUBLIC
	// ======

	public CUnitBird(CUDesc uDesc, Vector2 pos) : base(uDesc, pos)
	{
	}

	// =======
	// PRIVATE
	// =======

	// DRAW

	protected override void DrawMonster(Vector2 pos, CTile defaultAnim, float frame, float alpha)
	{
		// In water the passed frame is ignored: the animation runs at 5 frames per second, offset
		// per unit by GetRand.
		if (m_isInWater)
			frame = 5f * (Time.time + 10f * GetRand());

		CMesh<CMeshSprite>.Get("Units").DrawTile(defaultAnim, frame, pos, m_lookingDirection.x < 0, 0, 1, alpha);
	}

	// =============
	// UPDATE MOVING
	// =============

	protected override void UpdateMoveForces()
	{
		base.UpdateMoveForces();

		// Example: climbing while falling faster than 3 gives 58 + 5 + 20 ± 13, so 83 or 57 per
		// second.
		float flapForce = m_pfDir.y > 0f ? 58 : 42;
		flapForce += m_speed.y < 0f ? 5 : -5;
		flapForce += m_speed.y < -3f ? 20 : m_speed.y > 3f ? -20 : 0;
		// The ±13 term flips every 0.1 s of simulated time, shifted by m_rand, which gives the
		// wingbeat rhythm.
		flapForce += (G.m_simuTime + 10*m_rand) % 0.2f < 0.1f ? 13 : -13;
		m_forces.y += flapForce * G.m_simuDeltaTime; // fly
		// Diving cancels the lift and adds 18 downward. Swimming also cancels the lift, but adds
		// 60 upward only while not fully underwater.
		if (m_isInWater && m_pfDir.y < 0f && m_speed.y > -m_uDesc.m_speedMax && m_uDescMonster.m_canDive) 	// dive in water
			m_forces.y += (-flapForce * G.m_simuDeltaTime) - (18f * G.m_simuDeltaTime);
		else if (m_isInWater && m_pfDir.y > 0f && m_speed.y < m_uDesc.m_speedMax) 						// swim in water
			m_forces.y += (-flapForce * G.m_simuDeltaTime) + ((m_isUnderWater? 0 : 60) * G.m_simuDeltaTime);
		if (m_isFootInWater && !m_uDescMonster.m_canDive) 												// hate water
			m_forces.y += 10f * G.m_simuDeltaTime;
		if (m_pfDir.x > 0.05f && m_speed.x < m_uDesc.m_speedMax) // go right
			m_forces.x += 8f * G.m_simuDeltaTime;
		else if (m_pfDir.x < -0.05f && m_speed.x > -m_uDesc.m_speedMax) // go left
			m_forces.x -= 8f * G.m_simuDeltaTime;

		// hover if not aggressive
		if (!m_isAggressive && m_uDesc.m_animStand != null)
		{
			// Sign moves the timer away from zero in its current phase.
			m_flyDuration += G.m_simuDeltaTime * Mathf.Sign(m_flyDuration);
			if (m_flyDuration > 0)
			{
				float altitude = GetAltitude();
				if (altitude < 2 || m_isInWater)
					m_forces.y += 10f * G.m_simuDeltaTime;
				// After 6 s of flight, when low and out of water, lift is cut unless the bird is
				// falling fast, so it sinks. On landing the timer flips to -0.1 and rest begins.
				if (m_flyDuration > 6 && altitude < 6 && !m_isInWater)
				{
					if (m_speed.y > -3)
						m_forces.y = 0;
					if (m_onGround)
						m_flyDuration = -0.1f;
				}
			}
			else
			{
				// Resting replaces all forces: horizontal is clamped to ±1 and vertical is a
				// constant -10. After 8 s the timer flips to 0.1.
				m_forces = new Vector2(Mathf.Clamp(m_forces.x, -1f, 1f), -10f);
				if (m_flyDuration < -8)
					m_flyDuration = 0.1f;
			}
		}
	}

	// FIRE

	override protected void OnFire()
	{
		base.OnFire();

		// The attack is a self-destruct: it deals damage equal to the remaining HP.
		if (m_uDesc == GUnits.birdBomb4)
			Damage(m_hp);
	}

	// DIE

	override protected void OnDeath(CUnit attacker)
	{
		if (m_uDesc == GUnits.birdBomb4)
		{
			// A day spawn gets radius 5 and full damage, a night spawn radius 3 and half damage.
			// Cells take twice the damage, truncated: 7.5 gives 15.
			int radius = m_isNightSpawn ? 3 : 5;
			float damage = m_uDescMonster.m_attackDesc.m_damage * (m_isNightSpawn ? 0.5f : 1f);

			SParticles.monster_ExplosiveFireflies.EmitNb(m_pos, 1);
			SWorld.DoDamageAOE(m_pos, radius, (int)(damage*2));
			SUnits.DoDamageAOE(PosCenter, radius, damage, null, m_uDescMonster.m_attackDesc.m_knockbackTarget);
		}

		base.OnDeath(attacker);
	}
}
