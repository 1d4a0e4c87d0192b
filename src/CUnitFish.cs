/*
 * A monster that swims in water and flops out of it. It takes 5 damage each real-time second spent
 * out of water. Its movement adds constant gravity, swim forces capped by its top speed while
 * submerged, and periodic hops when stranded on ground.
 */
using UnityEngine;

public class CUnitFish : CUnitMonster
{
    // Fish get damage outside water
    const float m_dpsOusideWater = 5;
    /// <summary>
    /// Real time of the last frame in water; set in the constructor so a fish spawned on land gets
    /// one second before its first damage.
    /// </summary>
    private float m_lastTimeInWater;

    public CUnitFish(CUDesc uDesc, Vector2 pos)
        : base(uDesc, pos)
    {
        m_lastTimeInWater = G.m_timeReal;
    }

    public override bool Update()
    {
        if (IsAlive())
        {
            if (m_isInWater)
                m_lastTimeInWater = G.m_timeReal;

            // Damage out of water
            if (G.m_timeReal > m_lastTimeInWater + 1)
            {
                // Damage comes as one tick per second, and resetting the timer starts the next
                // full second.
                Damage(m_dpsOusideWater, null, true);
                m_lastTimeInWater = G.m_timeReal;
            }
        }
        return base.Update();
    }

    protected override void DrawMonster(Vector2 pos, CTile defaultAnim, float frame, float alpha)
    {
        // Tilts the sprite by half the relative looking angle.
        CMesh<CMeshSprite>.Get("Units").DrawTile(defaultAnim, frame, pos, m_lookingDirection.x < 0, GetLookingAngleRelative() / 2, 1, alpha);
    }

    protected override void UpdateMoveForces()
    {
        base.UpdateMoveForces();

        float dt = G.m_simuDeltaTime;

        // Falling
        m_forces.y -= 10 * dt;

        // Directly underwater
        if (m_isInWater)
        {
            // Speedup when in hunt mode
            float moveCoeff = m_isAggressive && m_pfDir != Vector2.zero ? 1f : 0.7f;
            
            if (m_pfDir.x > 0.05f && m_speed.x < m_uDesc.m_speedMax)
                m_forces.x += 50 * dt * moveCoeff;

            else if (m_pfDir.x < -0.05f && m_speed.x > -m_uDesc.m_speedMax)
                m_forces.x -= 50 * dt * moveCoeff;

            // Vertical swimming is weaker than horizontal (20 versus 50).
            if (m_pfDir.y > 0.05f && m_speed.y < m_uDesc.m_speedMax)
                m_forces.y += 20 * dt * moveCoeff;

            else if (m_pfDir.y < -0.05f && m_speed.y > -m_uDesc.m_speedMax)
                m_forces.y -= 20 * dt * moveCoeff;
        }
        // Check outside water for jump
        else if (m_onGround && G.m_timeReal > m_lastJumpTime + 0.5f)
        {
            m_lastJumpTime = G.m_timeReal;
            // A stranded fish hops every 0.5 real seconds with an impulse of 8 up and 2 sideways.
            // The sideways push goes left when m_pfDir.x is zero or negative.
            m_forces.y += 8;

            // Add small horizontal jump, to get out of seafloor hole
            m_forces.x += 2 * (m_pfDir.x > 0 ? 1 : -1);
        }
    }
}
