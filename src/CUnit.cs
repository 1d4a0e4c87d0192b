/*
 * Runs the shared per-step simulation of a unit. Update measures how much of the body is in water,
 * lets subclasses add forces through UpdateMoveForces, applies gravity, buoyancy, drag, friction
 * and speed caps, and moves one axis at a time against solid cells, then clears m_forces and
 * applies air, lava, fire and regeneration. Damage calls OnHit on each hit and OnDeath once, when
 * HP reaches 0.
 */
using UnityEngine;

/// <summary>
/// Base of every unit. m_pos is the feet (bottom centre); m_forces is a speed change for this step,
/// added to m_speed and cleared by the base step.
/// </summary>
public class CUnit
{
	const float m_gravity = 50;
	const float m_buoyancy = 10;
	const float m_speedLimit = 25;
	/// <summary>
	/// Seconds of breath from full air without a breather: air falls by dt / 15 each step.
	/// </summary>
	const float m_airDuration = 15;

	protected CUDesc m_uDesc;
	protected Vector2 m_pos;
	protected Vector2 m_speed;
	protected Vector2 m_forces;
	protected internal float m_hp;
	protected float m_rand;
	protected float m_lastFireTime = -1;
	protected Vector2 m_lookingDirection = Vector2.right;
	protected float m_lookingAngleRad;

	protected bool m_onGround;
	protected bool m_isInWater;
	protected bool m_isUnderWater;
	protected bool m_isFootInWater;
	protected bool m_isWalkingOnWalls;
	protected int2 m_lastCollisionBlock = int2.negative;

	/// <summary>
	/// -1 until the unit dies; m_deathDone makes OnDeath run only on the first lethal hit.
	/// </summary>
	float m_deathTime = -1;
	bool m_deathDone;
	float m_air = 1;
	float m_waterRatio;
	float m_lastEnvDamageTime = float.MinValue;

	public CUnit(CUDesc uDesc, Vector2 pos)
	{
		m_uDesc = uDesc;
		m_pos = pos;
		m_rand = Random.value;
		// A virtual call: a subclass override runs before its own constructor body, so it may only
		// rely on fields set above, such as m_uDesc.
		m_hp = GetHpMax();
	}

	//============================================================
	// Accessors
	//============================================================

	public Vector2 Pos
	{
		get { return m_pos; }
		set { m_pos = value; }
	}

	public Vector2 PosCenter
	{
		get { return m_pos + Vector2.up * 0.5f * m_uDesc.m_size.y; }
	}

	public int2 PosCell
	{
		get { return new int2(m_pos); }
	}

	public virtual Vector2 PosFire
	{
		get { return PosCenter; }
	}

	public CUDesc UDesc
	{
		get { return m_uDesc; }
	}

	public bool IsAlive() { return m_hp > 0; }
	public float GetHp() { return m_hp; }
	public Vector2 GetSpeed() { return m_speed; }
	public bool IsInWater() { return m_isInWater; }
	public bool IsOnGround() { return m_onGround; }
	public float GetRand() { return m_rand; }
	public float GetLastFireTime() { return m_lastFireTime; }
	public Vector2 GetLookingDirection() { return m_lookingDirection; }
	public float GetLookingAngle() { return m_lookingAngleRad; }
	public float GetDeathTime() { return m_deathTime; }
	public float GetAir() { return m_air; }

	public float GetLookingAngleRelative()
	{
		// Angle above the horizontal on the facing side, negated when facing left: (1, 1) gives
		// π/4 and (-1, 1) gives -π/4.
		return (m_lookingDirection.x < 0 ? -1 : 1) * Mathf.Atan2(m_lookingDirection.y, Mathf.Abs(m_lookingDirection.x));
	}

	public Rect GetRectCol()
	{
		return new Rect(m_pos.x - 0.5f * m_uDesc.m_size.x, m_pos.y, m_uDesc.m_size.x, m_uDesc.m_size.y);
	}

	/// <summary>
	/// Free cells under the feet down to the first solid one, at most 20.
	/// </summary>
	public float GetAltitude()
	{
		int2 c = PosCell;
		int n = 0;
		// Gives 0 when the cell just below the feet is solid, and 20 when none of the next 20 is.
		while (n < 20 && !SMiscCols.IsSolid(c.x, c.y - 1 - n))
			n++;
		return n;
	}

	//============================================================
	// Virtual members
	//============================================================

	public virtual bool CanMove() { return true; }
	public virtual float GetHpMax() { return m_uDesc.m_hpMax; }
	public virtual float GetArmor() { return m_uDesc.m_armor; }
	public virtual void OnDisplayWorld() { }
	public virtual void OnDisplayHud(SScreen screen) { }
	protected virtual void UpdateMoveForces() { }
	protected virtual void OnHit(CUnit attacker) { }
	protected virtual void OnDeath(CUnit attacker) { }

	/// <summary>
	/// Armor is not subtracted here: the callers do it.
	/// </summary>
	public virtual void Damage(float damage, CUnit attacker = null, bool showDamage = false)
	{
		if (!IsAlive())
			return;
		// HP never goes below 0; OnHit runs on every hit, the lethal one included, before OnDeath.
		m_hp = Mathf.Max(0, m_hp - damage);
		if (showDamage)
			SSingletonScreen<SScreenHudWorld>.Inst.AddPopText(SLoc.GetText("DAMAGE_NORMAL", false, Mathf.CeilToInt(damage)),
				new Vector2(m_pos.x, GetRectCol().yMax), SScreenHudWorld.PopTextType.Damage);
		OnHit(attacker);
		if (m_hp <= 0 && !m_deathDone)
		{
			m_deathDone = true;
			m_deathTime = G.m_simuTime;
			OnDeath(attacker);
		}
	}

	public void AddHp(float hp)
	{
		if (IsAlive())
			m_hp = Mathf.Min(GetHpMax(), m_hp + hp);
	}

	public void Push(Vector2 impulse)
	{
		m_speed += impulse;
	}

	/// <summary>
	/// One simulation step: water probes, movement with collisions, air, fire and lava, regen.
	/// Returns false when the unit must be removed.
	/// </summary>
	public virtual bool Update()
	{
		float dt = G.m_simuDeltaTime;
		// Runs first because UpdateMove reads the m_waterRatio it sets.
		UpdateWater();
		m_isWalkingOnWalls = m_uDesc is CUDescWall && IsAlive() && IsOnWallSurface();

		if (CanMove())
		{
			if (IsAlive())
				UpdateMoveForces();
			UpdateMove(dt);
		}
		else
			m_speed = Vector2.zero;
		m_forces = Vector2.zero;

		if (IsAlive())
			UpdateEnvironment(dt);
		return true;
	}

	//============================================================
	// Physics
	//============================================================

	static bool IsPlatform(int x, int y)
	{
		return x >= 0 && y >= 0 && x < G.m_gs.x && y < G.m_gs.y && SWorld.Grid[x, y].IsContentPlatform();
	}

	bool IsOnWallSurface()
	{
		int2 c = new int2(PosCenter);
		return SWorld.Grid[c.x, c.y].HasBgSurfaceOrBackwall() || SMiscCols.IsSolid(c.x - 1, c.y) || SMiscCols.IsSolid(c.x + 1, c.y) || SMiscCols.IsSolid(c.x, c.y - 1) || SMiscCols.IsSolid(c.x, c.y + 1);
	}

	void UpdateWater()
	{
		float h = m_uDesc.m_size.y;
		int x = (int)m_pos.x;
		float wet = 0;
		for (int j = (int)m_pos.y; j <= (int)(m_pos.y + h - 0.001f); j++)
		{
			if (SMiscCols.IsSolid(x, j))
				continue;
			// Water level of this row, capped at the row top since pressure can push m_water above
			// 1; its overlap with the body is summed. Height 2 at y 10 over water 1 then 0.5 gives
			// wet 1.5, ratio 0.75.
			float top = j + Mathf.Min(1, SWorld.Grid[x, j].m_water);
			wet += Mathf.Max(0, Mathf.Min(top, m_pos.y + h) - Mathf.Max(j, m_pos.y));
		}
		m_waterRatio = wet / h;
		float yHead = m_pos.y + 0.9f * h;
		// The head, at 90% of the height, is under water when its cell's water exceeds the head's
		// height within the cell: at 11.8, water 0.9 counts and 0.5 does not.
		m_isUnderWater = !SMiscCols.IsSolid(x, (int)yHead) && SWorld.Grid[x, (int)yHead].m_water > yHead % 1;
		m_isInWater = m_waterRatio > 0.3f || m_isUnderWater;
		m_isFootInWater = !SMiscCols.IsSolid(x, (int)m_pos.y) && SWorld.Grid[x, (int)m_pos.y].m_water > 0.2f;
	}

	void UpdateMove(float dt)
	{
		m_speed += m_forces;
		// With ratio 0.75, gravity and buoyancy give -50 * 0.25 + 10 * 0.75 = -5 per second; the
		// drag then scales the speed by 1 - 2 * 0.75 * dt, 0.97 at dt 0.02.
		float f = m_waterRatio;

		// Vertical: gravity in the air, floating in water, none for wall crawlers on a surface
		if (!m_isWalkingOnWalls)
			m_speed.y += (-m_gravity * (1 - f) + m_buoyancy * f) * dt;
		if (f > 0)
			m_speed *= 1 - Mathf.Min(1, 2 * f * dt);

		// Friction when nothing pushes along the speed, down to exactly 0
		float friction = m_onGround || m_isWalkingOnWalls ? 30 : 8;
		// Friction acts only when the force is zero or against the motion: 30 per second on ground
		// or walls, 8 in the air.
		if (m_forces.x * m_speed.x <= 0)
			m_speed.x = Mathf.MoveTowards(m_speed.x, 0, friction * dt);
		if (m_isWalkingOnWalls && m_forces.y * m_speed.y <= 0)
			m_speed.y = Mathf.MoveTowards(m_speed.y, 0, friction * dt);

		m_speed.x = Mathf.Clamp(m_speed.x, -m_speedLimit, m_speedLimit);
		m_speed.y = Mathf.Clamp(m_speed.y, -m_speedLimit * 0.8f, m_speedLimit);

		m_lastCollisionBlock = int2.negative;
		// One axis at a time, so a wall stops only the horizontal move and the unit can still fall
		// along it.
		MoveX(m_speed.x * dt);
		MoveY(m_speed.y * dt);
		m_pos.x = Mathf.Clamp(m_pos.x, 2, G.m_gs.x - 2);
		m_pos.y = Mathf.Clamp(m_pos.y, 2, G.m_gs.y - 2);

		// Ground probe just under the feet
		m_onGround = false;
		if (m_speed.y <= 0)
		{
			// Probes a row 0.02 under the feet, only while not rising; a platform counts only when
			// the feet are within 0.02 of its top, so feet at 12.01 over a platform in row 11
			// land.
			int y = (int)(m_pos.y - 0.02f);
			float hw = 0.5f * m_uDesc.m_size.x - 0.001f;
			for (int x = (int)(m_pos.x - hw); x <= (int)(m_pos.x + hw); x++)
				if (SMiscCols.IsSolid(x, y) || (IsPlatform(x, y) && m_pos.y - (y + 1) < 0.02f))
					m_onGround = true;
		}
	}

	void MoveX(float move)
	{
		if (move == 0)
			return;
		float hw = 0.5f * m_uDesc.m_size.x;
		float oldEdge = m_pos.x + (move > 0 ? hw : -hw);
		int cOld = Mathf.FloorToInt(oldEdge);
		int cNew = Mathf.FloorToInt(oldEdge + move);
		m_pos.x += move;
		// Only a move that carries the leading edge into a new column is tested, and only that
		// column.
		if (cNew == cOld)
			return;
		for (int y = (int)(m_pos.y + 0.001f); y <= (int)(m_pos.y + m_uDesc.m_size.y - 0.001f); y++)
		{
			if (SMiscCols.IsSolid(cNew, y))
			{
				// Snaps the edge 0.001 outside the solid column: half width 0.4 moving right into
				// column 6 leaves x at 5.599.
				m_pos.x = move > 0 ? cNew - hw - 0.001f : cNew + 1 + hw + 0.001f;
				m_speed.x = 0;
				m_lastCollisionBlock = new int2(cNew, y);
				return;
			}
		}
	}

	void MoveY(float move)
	{
		if (move == 0)
			return;
		float h = m_uDesc.m_size.y;
		float oldEdge = m_pos.y + (move > 0 ? h : 0);
		int cOld = Mathf.FloorToInt(oldEdge);
		int cNew = Mathf.FloorToInt(oldEdge + move);
		m_pos.y += move;
		if (cNew == cOld)
			return;
		float hw = 0.5f * m_uDesc.m_size.x - 0.001f;
		for (int x = (int)(m_pos.x - hw); x <= (int)(m_pos.x + hw); x++)
		{
			if (SMiscCols.IsSolid(x, cNew) || (move < 0 && IsPlatform(x, cNew)))
			{
				// Landing puts the feet exactly on the block top; a head hit stops 0.001 below it
				// and records the block. Platforms stop only downward moves.
				m_pos.y = move > 0 ? cNew - h - 0.001f : cNew + 1;
				m_speed.y = 0;
				if (move > 0)
					m_lastCollisionBlock = new int2(x, cNew);
				return;
			}
		}
	}

	//============================================================
	// Air, fire, lava, regen
	//============================================================

	void UpdateEnvironment(float dt)
	{
		bool isPlayer = this is CUnitPlayer;
		if (m_isUnderWater && isPlayer)
		{
			CItem_Device breather = SSingleton<SItems>.Inst.GetBestOfGroupInBar("WaterBreather");
			// A breather in the bar multiplies the duration by its custom value, at least 1: 3
			// gives 45 seconds. Refilling from empty takes 2 seconds.
			m_air = Mathf.Max(0, m_air - dt / (m_airDuration * (breather != null ? Mathf.Max(1, breather.m_customValue) : 1)));
		}
		else
			m_air = Mathf.Min(1, m_air + dt * 0.5f);

		// Environment damage comes at most every 0.5 seconds, and the timer restarts only when
		// damage is dealt.
		if (G.m_simuTime > m_lastEnvDamageTime + 0.5f)
		{
			float damage = 0;
			if (m_air <= 0 && isPlayer)
				damage += 5;
			if (!m_uDesc.m_immuneToFire)
			{
				int x = (int)m_pos.x;
				for (int y = (int)m_pos.y; y <= (int)(m_pos.y + m_uDesc.m_size.y - 0.001f); y++)
				{
					if (SMiscCols.IsSolid(x, y))
						continue;
					CCell c = SWorld.Grid[x, y];
					// Hazards take the strongest, not a sum: a suffocating player in lava takes
					// 15, and one in fire takes 5.
					if (c.IsLava() && c.m_water > 0.1f)
						damage = Mathf.Max(damage, 15);
					else if (c.HasFlag(CCell.Flag_IsBurning))
						damage = Mathf.Max(damage, 3);
				}
			}
			if (damage > 0)
			{
				m_lastEnvDamageTime = G.m_simuTime;
				Damage(damage, null, true);
			}
		}

		if (IsAlive() && m_uDesc.m_regenSpeed > 0)
			AddHp(m_uDesc.m_regenSpeed * GetHpMax() * dt);
	}
}
