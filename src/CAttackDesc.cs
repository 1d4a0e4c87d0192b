/*
 * Holds the numbers for one attack: range, damage per hit, hits per volley, cooldown, knockback on
 * the attacker and the target, and an optional bullet and sound. GetDPS turns them into a damage
 * rate.
 */
using UnityEngine;

public class CAttackDesc
{
    public float m_range;
    public int m_damage;
    public int m_nbAttacks;
    public float m_cooldown;
    public float m_knockbackOwn;
    public float m_knockbackTarget;
    public CBulletDesc m_bulletDesc;
    public CSound m_sound;

    public bool m_isFromMonster;

    public CAttackDesc(float range, int damage,
        int nbAttacks = 0, float cooldown = 0,  float knockbackOwn = 0, float knockbackTarget = 0,
        CBulletDesc projDesc = null, CSound sound = null)
    {
        m_range = range;
        m_damage = damage;
        m_nbAttacks = nbAttacks;
        m_cooldown = cooldown;
        m_knockbackOwn = knockbackOwn;
        m_knockbackTarget = knockbackTarget;
        m_bulletDesc = projDesc;
        m_sound = sound;
    }

    public float GetDPS()
    {
        // The product is taken in int before the float divide. For example, 2 hits of 10 with a
        // 0.5 cooldown give 20 / 0.5 = 40.
        return m_nbAttacks * m_damage / m_cooldown;
    }
}
