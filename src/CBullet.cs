/*
 * Simulates one projectile. The constructor copies the attack and bullet descriptions, applies
 * random spread and runs point collision tests at the firing position. Update then advances it
 * each simulation step until it exceeds its range, leaves the world grid or hits something. Each
 * move is tested as a segment from the old position to the new one, first against opposing units
 * and then against ground. A hit applies damage, knockback and shield absorption, and explosive
 * bullets also deal area damage to units and terrain. After a hit, Update keeps returning true for
 * 0.01 s of simulation time.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class CBullet
{
	public CBullet(CAttackDesc attackDesc, CUnit attacker, Vector2 firePos, float angle)
	{
		this.m_desc = attackDesc.m_bulletDesc;
		this.m_attackDesc = attackDesc;
		this.m_attacker = attacker;
		this.m_pos = firePos;
		this.m_rand = UnityEngine.Random.value;
		// Spread is half of a uniform pick within ±dispersion, so a 0.2 rad dispersion gives at
		// most ±0.1 rad.
		this.m_angle = angle + 0.5f * UnityEngine.Random.Range(-this.m_desc.m_dispertionAngleRad, this.m_desc.m_dispertionAngleRad);
		if (this.m_desc.m_goThroughEnnemies)
		{
			// Only piercing bullets get a hit list, which keeps them from damaging the same unit
			// on later steps.
			this.m_unitsHit = new List<CUnit>();
		}
		// At firing, point tests rather than a swept segment catch targets or walls that overlap
		// the muzzle.
		this.CheckCollisions(false, default(Vector2));
		if (this.m_desc.m_hasTrail)
		{
			this.m_trail = UnityEngine.Object.Instantiate<GameObject>(SSingleton<SParticles>.Inst.m_trailPrefab).GetComponent<TrailRenderer>();
		}
	}

	public TrailRenderer GetTrail()
	{
		return this.m_trail;
	}

	public bool Update()
	{
		if (this.m_deathTime > 0f)
		{
			// Once dead, Update returns true only until 0.01 s past the death time, and false
			// after that.
			return G.m_simuTime < this.m_deathTime + 0.01f;
		}
		// Each bullet's range is fixed between 90% and 110% of the attack range by its
		// construction-time random value; range 10 with rand 0.25 gives 9.5.
		float range = this.m_attackDesc.m_range * (0.9f + 0.2f * this.m_rand);
		// Homing for zf0 bullets applies while the gun's stored target was hit within the last 3
		// s, is alive, and lies within the remaining nominal range. The heading then turns toward
		// that target at a rate of 10 × frame time, raised by up to 40% as distance done
		// approaches 1.
		if (this.m_desc == GBullets.zf0bullet && G.m_simuTime < GItems.gunZF0.m_zf0targetLastTimeHit + 3f && GItems.gunZF0.m_zf0target != null && GItems.gunZF0.m_zf0target.IsAlive() && (GItems.gunZF0.m_zf0target.PosCenter - this.m_pos).sqrMagnitude < Mathf.Pow(this.m_attackDesc.m_range - this.m_distDone, 2f))
		{
			Vector2 toTarget = GItems.gunZF0.m_zf0target.PosCenter - this.m_pos;
			this.m_angle = Mathf.LerpAngle(this.m_angle * Mathf.Rad2Deg, Mathf.Atan2(toTarget.y, toTarget.x) * Mathf.Rad2Deg, 10f * Time.deltaTime * (1f + 0.4f * Mathf.Clamp01(this.m_distDone))) * Mathf.Deg2Rad;
		}
		Vector2 pos = this.m_pos;
		// Speed moves linearly from start to end over the range; halfway through, with start 20
		// and end 10, it is 15.
		float speed = this.m_desc.m_speedStart + (this.m_desc.m_speedEnd - this.m_desc.m_speedStart) * this.m_distDone / range;
		float step = speed * G.m_simuDeltaTime;
		this.m_distDone += step;
		this.m_pos += SMisc.GetVector(this.m_angle, step);
		// The step that exceeds the range or leaves the grid returns false before any collision
		// test is run on it.
		if (this.m_distDone > range)
		{
			return false;
		}
		if (!SWorld.GridRect.Contains(this.m_pos))
		{
			return false;
		}
		// pos still holds the previous position, so the collision tests sweep the whole step.
		this.CheckCollisions(true, pos);
		if (G.m_debug && G.m_debugBullets)
		{
			Debug.DrawLine(pos, this.m_pos, Color.gray);
			float radius = this.m_desc.m_radius;
			SMisc.DrawRect(new Rect(this.m_pos.x - radius, this.m_pos.y - radius, 2f * radius, 2f * radius), Color.gray, 0f);
		}
		if (this.m_desc.m_hasSmoke)
		{
			SParticles.common_Smoke.EmitAtFrequency(this.m_pos, 50.0, true, 0f, 0.4f, 0f, 360f);
		}
		if (this.m_trail != null)
		{
			this.m_trail.transform.position = this.m_pos;
		}
		return true;
	}

	private void CheckCollisions(bool checkMove, Vector2 oldPos = default(Vector2))
	{
		if (checkMove && G.m_debug && G.m_debugBullets)
		{
			SMisc.DrawArrow(oldPos, this.m_pos, Color.white, 1f, 0f, 0.1f);
		}
		// Units are checked first. A non-piercing unit hit moves m_pos to the hit point, so the
		// ground test then covers only the segment up to it.
		CUnit unitHit = this.CheckColWithUnits(checkMove, oldPos);
		bool groundHit = this.CheckColWithGround(checkMove, oldPos);
		// Explosive bullets explode on either kind of hit, and the unit struck directly is passed
		// on to the area damage.
		if (this.m_desc.m_explosionRadius > 0f && (unitHit != null || groundHit))
		{
			this.Explosion(unitHit);
		}
	}

	private bool CheckColWithGround(bool checkMove, Vector2 oldPos)
	{
		int2 cellPos = new int2(this.m_pos);
		CCell cell = SWorld.Grid[cellPos.x, cellPos.y];
		Vector2 hitPos = Vector2.zero;
		if (!checkMove)
		{
			// A blocking cell at the bullet's position yields the cell centre as the hit point.
			// Vector2.zero means no hit, both here and in the segment test.
			hitPos = ((!cell.IsPassable()) ? ((Vector2)cellPos + Vector2.one * 0.5f) : Vector2.zero);
		}
		else
		{
			hitPos = SMiscCols.CheckCol_SegmentGround(oldPos, this.m_pos, true, false);
		}
		if (hitPos != Vector2.zero)
		{
			// Only monster bullets damage terrain, and they damage the cell hit, just past the hit
			// point along the move.
			if (this.m_attacker is CUnitMonster)
			{
				SSingleton<SWorld>.Inst.DoDamageToCell(new int2(hitPos + (this.m_pos - oldPos).normalized * 0.01f), (ushort)this.m_attackDesc.m_damage, 1, false);
			}
			if (G.m_debug && G.m_debugBullets)
			{
				if (checkMove)
				{
					SMisc.DrawArrow(oldPos, this.m_pos, Color.red, 1f, 0f, 0.1f);
				}
				Debug.DrawLine(this.m_pos, hitPos, Color.magenta, 1f);
			}
			float moveAngle = Mathf.Atan2((this.m_pos - oldPos).y, (this.m_pos - oldPos).x) * Mathf.Rad2Deg;
			// Impact particles spray back against the move, in a cone from 120° to 240° around its
			// direction; a bullet flying at 0° sprays between 120° and 240°.
			SParticles.weapons_Impact.EmitNb(hitPos, 4, true, 10f, 0.4f, moveAngle + 120f, moveAngle + 240f);
			// Ground stops every bullet, piercing ones included, at the hit point.
			this.m_pos = hitPos;
			this.m_deathTime = G.m_simuTime;
			return true;
		}
		return false;
	}

	private CUnit CheckColWithUnits(bool checkMove, Vector2 oldPos = default(Vector2))
	{
		for (int i = 0; i < G.m_units.Count; i++)
		{
			CUnit unit = G.m_units[i];
			CUnitMonster unitMonster = unit as CUnitMonster;
			CUnitDefense unitDefense = unit as CUnitDefense;
			CUnitPlayer unitPlayer = unit as CUnitPlayer;
			// Any attacker that is not a monster counts as the player side. Its bullets hit only
			// monsters, while monster bullets hit only players and defenses.
			bool fromPlayerSide = !(this.m_attacker is CUnitMonster);
			if (unit != null && unit.IsAlive() && (this.m_unitsHit == null || !this.m_unitsHit.Contains(unit)) && ((fromPlayerSide && unitMonster != null) || (!fromPlayerSide && (unitPlayer != null || unitDefense != null))))
			{
				Vector2 hitPos = Vector2.zero;
				if (checkMove)
				{
					hitPos = SMiscCols.CheckCol_UnitMovingCircle(unit, oldPos, this.m_pos, this.m_desc.m_radius);
				}
				else if (unit.GetRectCol().Contains(this.m_pos))
				{
					hitPos = unit.PosCenter;
				}
				if (hitPos != Vector2.zero)
				{
					// Only player-side bullets can be critical, which doubles the damage before
					// armor is subtracted.
					bool isCritical = fromPlayerSide && UnityEngine.Random.value < G.m_player.GetCriticsRate();
					// Damage after armor is at least 1: damage 10 against armor 4 gives 6, or 16
					// on a crit. Armor-piercing bullets ignore armor.
					ushort damage = (ushort)Mathf.Max(1f, this.m_attackDesc.m_damage * ((!isCritical) ? 1 : 2) - (this.m_desc.m_pierceArmor ? 0f : unit.GetArmor()));
					unit.Push(SMisc.GetVector(this.m_angle, this.m_attackDesc.m_knockbackTarget));
					// Non-physical hits on the player are first absorbed by the best shield in the
					// item bar, up to its remaining value; 6 damage into a 4-point shield leaves 2
					// damage and an empty shield.
					if (unit is CUnitPlayer && !this.m_desc.m_isPhysical)
					{
						CItem_Device shield = SSingleton<SItems>.Inst.GetBestOfGroupInBar("Shield", false, false);
						if (shield != null && shield.m_shieldValue > 0f)
						{
							ushort absorbed = Math.Min(damage, (ushort)shield.m_shieldValue);
							damage -= absorbed;
							shield.m_shieldValue = Mathf.Max(0f, shield.m_shieldValue - absorbed);
							shield.m_shieldLastHitTime = G.m_simuTime;
							shield.m_shieldLastHitAngle = this.m_angle * Mathf.Rad2Deg + 180f;
							SSingletonScreen<SScreenHudWorld>.Inst.AddPopText(SResources.GetCachedText("{1}", absorbed, 0), new Vector2(hitPos.x, unit.GetRectCol().yMax), SScreenHudWorld.PopTextType.Shield);
						}
					}
					// A hit that the shield fully absorbs deals no damage and shows no damage
					// text.
					if (damage > 0)
					{
						unit.Damage(damage, this.m_attacker, false);
						SSingletonScreen<SScreenHudWorld>.Inst.AddPopText(isCritical ? SLoc.GetText("DAMAGE_CRITICAL", false, damage, null, null, null) : SLoc.GetText("DAMAGE_NORMAL", false, damage, null, null, null), new Vector2(hitPos.x, unit.GetRectCol().yMax), SScreenHudWorld.PopTextType.Damage);
					}
					if (this.m_desc.m_goThroughEnnemies)
					{
						this.m_unitsHit.Add(unit);
					}
					if (G.m_debug && G.m_debugBullets && checkMove)
					{
						SMisc.DrawArrow(oldPos, this.m_pos, Color.red, 1f, 0f, 0.1f);
						Debug.DrawLine(this.m_pos, unit.PosCenter, Color.red, 1f);
					}
					if (!this.m_desc.m_goThroughEnnemies)
					{
						this.m_pos = hitPos;
						this.m_deathTime = G.m_simuTime;
					}
					// The monster hit becomes the homing target for zf0 bullets, which restarts
					// the 3 s window checked in Update.
					if (this.m_desc == GBullets.zf0bullet && unit.IsAlive())
					{
						GItems.gunZF0.m_zf0targetLastTimeHit = G.m_simuTime;
						GItems.gunZF0.m_zf0target = (unit as CUnitMonster);
					}
					// Returns on the first unit hit, so one step damages at most one unit,
					// piercing bullets included.
					return unit;
				}
			}
		}
		return null;
	}

	private void Explosion(CUnit unitHit)
	{
		float radius = this.m_desc.m_explosionRadius;
		SUnits.DoDamageAOE(this.m_pos, radius, this.m_attackDesc.m_damage, unitHit, this.m_attackDesc.m_knockbackTarget, false, true, false, float.MinValue, float.MaxValue, false);
		// Terrain damage uses the radius truncated to whole cells, so a radius of 2.7 becomes 2.
		SWorld.DoDamageAOE(this.m_pos, (int)radius, this.m_attackDesc.m_damage, false);
		// Rockets get a large explosion and their hit sound; other explosive bullets get a small
		// fireball.
		if (this.m_desc == GBullets.rocket)
		{
			SParticles.common_Explosion.EmitNb(this.m_pos, 20, false, 10f, 0.4f, 0f, 360f);
			GSounds.rocketHit.Play(this.m_pos, 1f);
		}
		else
		{
			SParticles.common_Fireball.EmitNb(this.m_pos, 2, false, 1f, 0.4f, 0f, 360f);
		}
	}

	public CBulletDesc m_desc;

	public CAttackDesc m_attackDesc;

	public CUnit m_attacker;

	public Vector2 m_pos;

	public float m_angle;

	public float m_distDone;

	/// <summary>
	/// A value in [0, 1] fixed per bullet, used only for the range spread.
	/// </summary>
	private float m_rand;

	/// <summary>
	/// −1 means the bullet is alive; a hit sets this to the current simulation time.
	/// </summary>
	private float m_deathTime = -1f;

	private TrailRenderer m_trail;

	private List<CUnit> m_unitsHit;
}
