/*
 * A flying boss that uses the same flapping force as the bird, without the water handling, and
 * fires bursts of 20 shots. It aims at the player unless the defense that last hit it is in range.
 * A burst starts only when the boss is aggressive, the target is in range, 1 s has passed since
 * the last shot and the burst cooldown has elapsed. Once started, a burst fires a shot every 0.05
 * s until the counter reaches zero, even if aggression ends.
 */
using UnityEngine;


public class CUnitBossBird : CUnitBoss
{
	// =======
	// DATAS
	// =======
	public const int m_bigFireNb = 20;
	/// <summary>
	/// Scaled by 0.2 against defenses: 10 s becomes 2 s.
	/// </summary>
	public const float m_bigFireCooldown = 10;
	
	/// <summary>
	/// Shots remaining in the current burst.
	/// </summary>
	public int m_bigFireNbLeft = 0; // 0 is not firing
	public float m_lastBigFireTime = float.MinValue;

	// =========
	// PROPERTIES
	// =========
	public override Vector2 PosFire
	{ get { return new Vector2(m_pos.x + (m_lookingDirection.x > 0 ? 1f : -1f), m_pos.y + 0.2f); } }
	
	// ======
	// PUBLIC
	// ======
	
	public CUnitBossBird(CUDesc uDesc, Vector2 pos) : base(uDesc, pos)
	{
	}
	
	// =======
	// PRIVATE
	// =======
	
	// DRAW

	protected override void DrawMonster(Vector2 pos, CTile defaultAnim, float frame, float alpha)
	{
		// Runs at 10 frames per second, twice the Balrog's rate.
		float animFrame = 10f * (Time.time + 10f * GetRand());
		pos += Vector2.up * (2.3f + 0.05f*Mathf.Cos(Mathf.PI*animFrame)*(IsAlive() ? 1 : 0));
		CMesh<CMeshSprite>.Get("Units").DrawTile(defaultAnim, (int)animFrame, pos, m_lookingDirection.x < 0, 0, 2, alpha);
	}

	// =============
	// UPDATE MOVING
	// =============

	override protected void UpdateMoveForces()
	{
		base.UpdateMoveForces();

		float flapForce = m_pfDir.y > 0f ? 58 : 42;
		flapForce += m_speed.y < 0f ? 5 : -5;
		flapForce += m_speed.y < -3f ? 20 : m_speed.y > 3f ? -20 : 0;
		flapForce += (G.m_simuTime + 10f * m_rand) % 0.2f < 0.1f ? 13 : -13;
		m_forces.y += flapForce * G.m_simuDeltaTime; // fly

		if (m_pfDir.x > 0.05f && m_speed.x < m_uDesc.m_speedMax) // go right
			m_forces.x += 8f * G.m_simuDeltaTime;
		else if (m_pfDir.x < -0.05f && m_speed.x > -m_uDesc.m_speedMax) // go left
			m_forces.x -= 8f * G.m_simuDeltaTime;
	}
	
	// ATTACK

	override protected void AttackIFP(bool isNearPlayer)
	{
		base.AttackIFP(isNearPlayer);
		CAttackDesc attackDesc = m_uDescBoss.m_attackDesc;
		CUnit target = G.m_player;

		// find explicit target
		if (m_lastDefenseAttacker != null && m_lastDefenseAttacker.IsAlive())
		{
			if ((m_lastDefenseAttacker.Pos - Pos).magnitude < attackDesc.m_range)
				target = m_lastDefenseAttacker;
		}

		// find target dir
		if (m_isAggressive &&
			((PosCenter - target.PosCenter).magnitude < attackDesc.m_range && G.m_simuTime > m_lastFireTime + 1f && m_bigFireNbLeft == 0 && G.m_simuTime > m_lastBigFireTime + m_bigFireCooldown*(target is CUnitDefense ? 0.2f : 1f))
			|| (m_bigFireNbLeft > 0 && G.m_simuTime > m_lastBigFireTime + 0.05f))
		{
			// The first shot of a burst plays the boss sound, the later shots play the attack
			// sound.
			if (m_bigFireNbLeft == 0)
				GSounds.bossBird.Play(PosCenter);
			else
				SMisc.PlaySound(attackDesc.m_sound, PosCenter);
			// Starting from 0 the counter goes 19, 18, … down to 0, which makes 20 shots.
			m_bigFireNbLeft = (m_bigFireNbLeft == 0 ? m_bigFireNb : m_bigFireNbLeft) - 1;
			m_lastBigFireTime = G.m_simuTime;
			m_lastFireTime = G.m_simuTime;

			Vector2 targetDir = target.PosCenter - PosFire;
			// The angle fans across the burst. Against the player it goes from +0.9 rad on the
			// first shot to -1.0 rad on the last. Against a defense the step is 0.01, so the
			// spread stays within ±0.1 rad.
			float targetRadianDir = Mathf.Atan2(targetDir.y, targetDir.x) + (m_bigFireNbLeft - 10f) * (target is CUnitDefense ? 0.01f : 0.1f);

			// fire explicit target
			if(attackDesc.m_bulletDesc != null && attackDesc.m_nbAttacks > 0)
				SBullets.Inst.FireBullet(attackDesc, this, PosFire, PosFire + SMisc.GetVector(targetRadianDir, 10f));
		}
	}
}
