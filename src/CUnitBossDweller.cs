/*
 * A walking boss whose AttackIFP runs two attacks: sucking damage into a blocking cell, and a gun
 * that fires in bursts of five. Each burst shot also hits every defense touching the gun with
 * melee damage. nbBurst and m_lastBurstTime pace the bursts. m_lastFireTime is shared by the gun
 * and the wall attack, so each gun shot delays the next wall hit.
 */
using UnityEngine;

public class CUnitBossDweller : CUnitBoss
{
    /// <summary>
    /// Counts shots in the current burst, from 0 to 4. It wraps to 0 after the fifth, which
    /// restores the long pause.
    /// </summary>
    private int nbBurst;
    private float m_lastBurstTime;

    public CUnitBossDweller(CUDesc uDesc, Vector2 pos)
        : base(uDesc, pos)
    {
    }

    public override Vector2 PosFire
    {
        // The muzzle sits 2.3 units ahead in the looking direction and 0.5 up; melee and bullet
        // distances are measured from it.
        get { return new Vector2(m_pos.x + (m_lookingDirection.x > 0 ? 2.3f : -2.3f), m_pos.y + 0.5f); }
    }

    public override bool Update()
    {
        return base.Update();
    }

    protected override void DrawMonster(Vector2 pos, CTile defaultAnim, float frame, float alpha)
    {
        // Same per-instance phase offset and bob as a hovering sprite, stopped when dead.
        float animFrame = 5f * (Time.time + 10 * GetRand());
        pos = pos + Vector2.up * (2.7f + 0.05f * Mathf.Cos(Mathf.PI * animFrame) * (IsAlive() ? 1 : 0));
        CMesh<CMeshSprite>.Get("Units").DrawTile(defaultAnim, (int)animFrame, pos, m_lookingDirection.x < 0, 0, 2f, alpha);
    }

    protected override void UpdateMoveForces()
    {
        base.UpdateMoveForces();

        // Hunting with a path direction gives coefficient 1; otherwise 1.5.
        float moveCoeff = m_isAggressive && m_pfDir != Vector2.zero ? 1f : 1.5f;
        
        //Walk forward/backward
        if (m_pfDir.x > 0.05f)
        {
            if (m_speed.x < m_uDesc.m_speedMax * (m_isInWater ? 0.67f : 1))
                m_forces.x += 50 * G.m_simuDeltaTime * moveCoeff;
        }
        else if (m_pfDir.x < -0.05f)
        {
            if (m_speed.x > -m_uDesc.m_speedMax * (m_isInWater ? 0.67f : 1))
                m_forces.x -= 50 * G.m_simuDeltaTime * moveCoeff;
        }
    }

    protected override void AttackIFP(bool isNearPlayer)
    {
        base.AttackIFP(isNearPlayer);

        // Attack on wall, swim sucking to decrease hp of obstacle (based on collider!)
        CAttackDesc attackDesc = m_uDescBoss.m_attackDesc;
        // The wall hit repeats every 0.2 seconds regardless of the attack cooldown, but only while
        // nearly stopped (speed under 1) against a recorded cell.
        if (m_isAggressive && G.m_simuTime > m_lastFireTime + 0.2f &&
            m_lastCollisionBlock != int2.negative && m_speed.magnitude < 1)
        {
            m_lastFireTime = G.m_simuTime;

            float dmg = attackDesc.m_damage * 15;

            SSingleton<SWorld>.Inst.DoDamageToCell(m_lastCollisionBlock, (ushort)dmg, 1, true);
        }

        // Gun attack, multiple sprays in row
            // Take last attacker if close enough
            // Search every enemy available otherwise
        if (m_isAggressive)
        {
            // After a burst ends (nbBurst 0) the gun waits 1 second, otherwise 0.15. Five shots
            // take 0.6 seconds, then the 1-second pause follows.
            if (G.m_simuTime > m_lastBurstTime + (nbBurst == 0 ? 1f : 0.15f))
            {

                CUnitDefense targetUnit = null;
                // The last attacker is preselected when alive and within m_range of Pos (not
                // PosFire). Any closer visible unit found below replaces it.
                if (m_lastDefenseAttacker != null && m_lastDefenseAttacker.IsAlive())
                    if ((m_lastDefenseAttacker.Pos - Pos).magnitude < attackDesc.m_range)
                        targetUnit = m_lastDefenseAttacker;

                bool fired = false;
                // Holds a squared distance, like dist below.
                float minDist = float.MaxValue;

                for (int i = 0; i < G.m_units.Count; i++)
                {
                    CUnitDefense defenseUnit = G.m_units[i] as CUnitDefense;
                    if (defenseUnit == null || !defenseUnit.IsAlive())
                        continue;

                    // Melee damage
                    float dist = (defenseUnit.PosCenter - PosFire).sqrMagnitude;
                    // dist is squared, so below 1 means within one unit of the muzzle. Every such
                    // unit, or one overlapping the collider, takes five times base damage.
                    if (dist < 1 || GetRectCol().Overlaps(defenseUnit.GetRectCol()))
                    {
                        defenseUnit.Damage(attackDesc.m_damage * 5, this, true);
                        fired = true;
                    }

                    // Bullets
                    if (dist < minDist &&
                        dist < attackDesc.m_range * attackDesc.m_range &&
                        SMiscCols.CheckCol_SegmentGround(PosFire, defenseUnit.PosCenter) == Vector2.zero)
                    {
                        // Only in-range units with a clear segment to the ground test become
                        // bullet targets. The nearest wins, so the last attacker survives only
                        // when none qualify.
                        minDist = dist;
                        targetUnit = defenseUnit;
                    }
                }

                if (targetUnit != null)
                {
                    // One bullet per burst step at the chosen target's center.
                    SSingleton<SBullets>.Inst.FireBullet(attackDesc, this, PosFire, targetUnit.PosCenter);
                    fired = true;
                }

                if (fired)
                {
                    // Any shot or melee hit advances the burst and resets both timers; a step with
                    // nothing hit leaves the burst state unchanged.
                    nbBurst = (nbBurst + 1) % 5;
                    m_lastBurstTime = G.m_simuTime;
                    m_lastFireTime = G.m_simuTime;
                    attackDesc.m_sound.Play(PosCenter);
                }
            }
        }
    }

}
