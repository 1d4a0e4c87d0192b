/*
 * A boss crab that walks and swims toward its path direction, sinks when dead in water, and
 * strikes with three timed attacks from AttackIFP. The three attacks are a melee hit on nearby
 * defenses, sucking damage into a blocking cell, and a periodic scream that spawns monsters. The
 * regular attack and the wall attack share m_lastFireTime, so either one delays the other. The
 * scream sets m_screamLastTime, which UpdateMoveForces also reads to slow the crab for one second
 * afterwards.
 */
using UnityEngine;

public class CUnitBossCrab : CUnitBoss
{
    /// <summary>
    /// Monsters spawned per scream; each roll gives fish3 with 30% chance, otherwise bat3.
    /// </summary>
    public const int m_screamNbMonsters = 15;
    /// <summary>
    /// Seconds of simulation time between screams. m_screamLastTime starts at float.MinValue, so
    /// the first scream fires as soon as the crab turns aggressive.
    /// </summary>
    public const float m_screamCooldown = 40;

    public float m_screamLastTime = float.MinValue;
    public float m_lastHitWallTime = float.MinValue;
    

    public CUnitBossCrab(CUDesc uDesc, Vector2 pos)
        : base(uDesc, pos)
    {
    }

    public override Vector2 PosFire
    {
        // One unit ahead in the looking direction and 0.2 up; the range test in AttackIFP measures
        // from here.
        get { return new Vector2(m_pos.x + (m_lookingDirection.x > 0 ? 1f : -1f), m_pos.y + 0.2f); }
    }

    public override bool Update()
    {
        // A dead crab in water gets an extra downward force of 30 per second, so the body sinks
        // instead of floating.
        if (!IsAlive() && m_isInWater)
            m_forces.y -= 30f * G.m_simuDeltaTime;

        return base.Update();
    }

    protected override void DrawMonster(Vector2 pos, CTile defaultAnim, float frame, float alpha)
    {
        // GetRand offsets the phase per instance so several crabs do not bob in sync; animFrame
        // also picks the animation frame.
        float animFrame = 5f * (Time.time + 10*GetRand());
        // Lifts the sprite 2.7 units and bobs it by ±0.05. The IsAlive factor zeroes the bob once
        // dead, so a corpse stays still.
        pos = pos + Vector2.up * (2.7f + 0.05f * Mathf.Cos(Mathf.PI * animFrame) * (IsAlive() ? 1 : 0));
        CMesh<CMeshSprite>.Get("Units").DrawTile(defaultAnim, (int)animFrame, pos, m_lookingDirection.x < 0, 0, 2f, alpha);
    }

    protected override void UpdateMoveForces()
    {
        base.UpdateMoveForces();

        // A hunting crab with a path direction pushes at 1; otherwise the coefficient is 1.5.
        float moveCoeff = m_isAggressive && m_pfDir != Vector2.zero ? 1f : 1.5f;
        // For one second after a scream the crab nearly stops (0.2), which leaves the scream as a
        // pause in its movement.
        if (G.m_simuTime < m_screamLastTime + 1f)
            moveCoeff = 0.2f;
     
        //Walk forward/backward
        if (m_pfDir.x > 0.05f)
        {
            // Force is added only below the speed cap, which is cut to 67% in water. With
            // m_speedMax 6 the cap is 4.02 while swimming.
            if (m_speed.x < m_uDesc.m_speedMax * (m_isInWater ? 0.67f : 1))
                m_forces.x += 50 * G.m_simuDeltaTime * moveCoeff;
        }
        else if (m_pfDir.x < -0.05f)
        {
            if (m_speed.x > -m_uDesc.m_speedMax * (m_isInWater ? 0.67f : 1))
                m_forces.x -= 50 * G.m_simuDeltaTime * moveCoeff;
        }

        //Swim up/down
        if (m_isInWater && m_pfDir.y < 0 && m_speed.y > -m_uDesc.m_speedMax)
            m_forces.y -= 30 * G.m_simuDeltaTime * moveCoeff;
    }

    protected override void AttackIFP(bool isNearPlayer)
    {
        base.AttackIFP(isNearPlayer);

        //Attack regular
        CAttackDesc attackDesc = m_uDescBoss.m_attackDesc;
        // The melee hit repeats at most once per m_cooldown and strikes every living defense in
        // reach in the same pass.
        if (m_isAggressive && G.m_simuTime > m_lastFireTime + attackDesc.m_cooldown)
        {
            bool fired = false;
            for (int i = 0; i < G.m_units.Count; i++)
            {
                CUnitDefense defUnit = G.m_units[i] as CUnitDefense;
                if (defUnit == null || !defUnit.IsAlive())
                    continue;
                // A defense is skipped only when it is both outside m_range of PosFire and not
                // overlapping the crab's collider.
                if ((defUnit.PosCenter - PosFire).sqrMagnitude >= attackDesc.m_range * attackDesc.m_range
                    && !GetRectCol().Overlaps(defUnit.GetRectCol()))
                {
                    continue;
                }

                // Each hit deals five times the attack's base damage, e.g. 20 for m_damage 4.
                float dmg = attackDesc.m_damage * 5;

                defUnit.Damage(dmg, this, true);
                // Setting the shared timer here also postpones the wall attack, which needs
                // m_cooldown + 0.3 seconds since the last fire.
                m_lastFireTime = G.m_simuTime;

                fired = true;
            }
            if (fired)
                GSounds.bossCrab.Play(PosCenter);
        }

        // Attack on wall, swim sucking to decrease hp of obstacle (based on collider!)
        if (m_isAggressive && G.m_simuTime > m_lastFireTime + (attackDesc.m_cooldown + 0.3f) &&
            m_lastCollisionBlock != int2.negative && m_speed.magnitude < 1)
        {
            // The wall attack needs a recorded blocking cell and near-zero speed (under 1), i.e.
            // the crab is pressed against it.
            m_lastFireTime = G.m_simuTime;
            // With m_damage 4 the block takes 60. The cast to ushort truncates the fraction.
            float dmg = attackDesc.m_damage * 15;

            GSounds.bossCrab.Play(PosCenter);

            SSingleton<SWorld>.Inst.DoDamageToCell(m_lastCollisionBlock, (ushort)dmg, 1, false);
            SSingletonScreen<SScreenHudWorld>.Inst.AddPopText(dmg.ToString(),
                                                              new Vector2(m_lastCollisionBlock.x, m_lastCollisionBlock.y),
                                                              SScreenHudWorld.PopTextType.Damage);
        }

        // Monster Spawning
        if (m_isAggressive && G.m_simuTime > m_screamLastTime + m_screamCooldown)
        {
            // Recording the time first also triggers the one-second slowdown in UpdateMoveForces.
            m_screamLastTime = G.m_simuTime;
            GSounds.bossCrabScream.Play(PosCenter);

            for (int i = 0; i < m_screamNbMonsters; i++)
                if (UnityEngine.Random.value < 0.3f)
                    SUnits.SpawnMonster(true, null, GUnits.fish3);
                else
                    SUnits.SpawnMonster(true, null, GUnits.bat3);

            // Each living defense inside the pursuit zone adds two bats targeted at it. Three
            // turrets in the zone make 15 + 6 = 21 spawns.
            for (int i = 0; i < G.m_units.Count; i++)
            {
                CUnitDefense defUnit = G.m_units[i] as CUnitDefense;
                if (defUnit == null || !defUnit.IsAlive() || !m_uDescBoss.m_zonePursuit.Contains(defUnit.Pos))
                    continue;
                for (int j = 0; j < 2; j++)
                    SUnits.SpawnMonster(true, defUnit, GUnits.bat3);
            }
        }
    }
}
