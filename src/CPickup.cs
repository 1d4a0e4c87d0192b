/*
 * Simulates a dropped item lying in the world until the player collects it or it expires. Update
 * runs once per simulation step and returns false when the pickup should be removed, either after
 * adding the item to the inventory or once its duration has run out. Out of reach, the item falls
 * under gravity, drifts with fast streams and collides with the grid; within the pick distance it
 * flies to the player's fire position.
 */
using System;
using UnityEngine;

public class CPickup
{
    public CItem m_item;
    public Vector2 m_pos;
    public float m_creationTime;
    public Vector2 m_speed;

    public CPickup(CItem item, Vector2 pos, bool withSpeed = true)
    {
        m_item = item;
        m_pos = pos;
        m_creationTime = G.m_simuTime;
        // With speed enabled, the item pops out sideways at up to 2 units/s and upward at 0.5 to
        // 2.
        m_speed = withSpeed ? new Vector2(UnityEngine.Random.Range(-2f, 2f), UnityEngine.Random.Range(0.5f, 2f)) : Vector2.zero;
    }

    public bool Update()
    {
        var sqrDist = (G.m_player.PosFire - m_pos).sqrMagnitude;
        if (sqrDist < G.m_pickupPickDistance * G.m_pickupPickDistance)
        {
            // Attraction speed ramps toward 15 at 20 per second; for example, from rest with a
            // 0.02 step it gains 0.4 per step and tops out after 0.75 s.
            var speedVal = Mathf.MoveTowards(m_speed.magnitude, 15, 20 * G.m_simuDeltaTime);
            m_speed = (G.m_player.PosFire - m_pos).normalized*speedVal;
            m_pos = Vector2.MoveTowards(m_pos, G.m_player.PosFire, speedVal*G.m_simuDeltaTime);
            // MoveTowards returns the target exactly once it lies within one step, so this
            // equality test is reached.
            if (m_pos == G.m_player.PosFire)
            {
                SSingleton<SItems>.Inst.AddToInventory(m_item, 1);
                return false;
            }
        }
        else
        {
            m_speed.y -= 15*G.m_simuDeltaTime;
            var cell = SWorld.Grid[(int)m_pos.x, (int)m_pos.y];
            if(cell.HasFlag(CCell.Flag_StreamLFast))
                m_speed.x-=6f*G.m_simuDeltaTime;
            if (cell.HasFlag(CCell.Flag_StreamRFast))
                m_speed.x += 6 * G.m_simuDeltaTime;
            m_speed.x = Mathf.Clamp(m_speed.x, -2, 2);

            var targetPos = m_pos+m_speed*G.m_simuDeltaTime;
            // Clamping keeps the grid indices below inside the world bounds.
            targetPos = targetPos.Clamp(Vector2.one, SWorld.Gs);
            // Horizontal moves probe a quarter cell ahead in the direction of travel.
            if (m_speed.x > 0 && SWorld.Grid[(int)(targetPos.x + 0.25f), (int)m_pos.y].IsPassable())
                m_pos.x = targetPos.x;
            else if (m_speed.x < 0 && SWorld.Grid[(int)(targetPos.x - 0.25f), (int)m_pos.y].IsPassable())
                m_pos.x = targetPos.x;
            // Only falling stops, on a block or platform a quarter cell below; rising is
            // unchecked.
            if (m_speed.y <= 0 && SWorld.Grid[(int) (targetPos.x), (int) (targetPos.y - 0.25f)].IsContentBlockOrPlat())
                m_speed.y = 0;
            else
                m_pos.y = targetPos.y;
            m_speed.x = Mathf.MoveTowards(m_speed.x, 0, G.m_simuDeltaTime);
        }

        // A negative duration means the pickup never expires.
        if (m_item.m_pickupDuration >= 0 && G.m_simuTime > m_creationTime + m_item.m_pickupDuration)
            return false;

        return true;
    }
}
