/*
 * A walking monster that jumps, walks and optionally dives. Its forces follow the path direction
 * m_pfDir and are applied only while alive.
 */
using UnityEngine;

public class CUnitGround : CUnitMonster
{

    public CUnitGround(CUDesc uDesc, Vector2 pos)
        : base(uDesc, pos)
    {
    }

    protected override void UpdateMoveForces()
    {
        base.UpdateMoveForces();

        if (IsAlive())
        {
            //Jump if forward tile is full ground and tile-jump is empty (or up input)
            if (m_onGround &&
                ((m_pfDir.y > 0.6f || Mathf.Abs(m_pfDir.x) > 1.5f) && G.m_timeReal > m_lastJumpTime + 0.4f) ||
                (m_isFootInWater && SWorld.Grid[PosCell.x, PosCell.y + 1].m_water < 0.2f && m_pfDir.y > 0.3f && G.m_timeReal > m_lastJumpTime + 1.1f))

            {
                m_lastJumpTime = G.m_timeReal;
                // Height grows with the upward path, capped at 5: m_pfDir.y 1 gives 16, and 5 or
                // more gives 48.
                m_forces.y += 8f + Mathf.Min(5, m_pfDir.y) * 8;
                // A sideways path of 1.5 or more gets a 5 push; weaker gets 1.
                m_forces.x += Mathf.Sign(m_pfDir.x) * (Mathf.Min(3, Mathf.Abs(m_pfDir.x)) < 1.5f ? 1 : 5);
            }

            //Walk forward/backward
            float moveCoeff = m_isAggressive && m_pfDir != Vector2.zero ? 1f : 0.7f;
            if (m_pfDir.x > 0.05f)
            {
                if (m_speed.x < m_uDesc.m_speedMax * (m_isInWater ? 0.67f : 1))
                    m_forces.x += 50 * G.m_simuDeltaTime * moveCoeff;
            }
            else if (m_pfDir.x < -0.05f)
            {
                // Speed cap drops to 67% in water, as for the walking force above.
                if (m_speed.x > -m_uDesc.m_speedMax * (m_isInWater ? 0.67f : 1))
                    m_forces.x -= 50 * G.m_simuDeltaTime * moveCoeff;
            }

            //Swim up/down
            if (m_isInWater && m_pfDir.y < 0 && m_speed.y > -m_uDesc.m_speedMax && m_uDescMonster.m_canDive)
                m_forces.y -= 30 * G.m_simuDeltaTime;
        }
    }
}
