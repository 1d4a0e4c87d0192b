/*
 * Base description of a unit type, holding its stats, animation tiles and flags. Each new instance
 * registers itself in GUnits.m_dicoUDescs under its id. It then loads sprites through the virtual
 * LoadSprites, so a subclass can add its own tiles and have them loaded in the same constructor.
 */
using UnityEngine;
using System;

public class CUDesc
{
    public short m_id;
    public Type m_unitClass;
    public int m_tier;
    public string m_name;
    public float m_speedMax;
    public float m_hpMax;
    public int m_armor;
    public Vector2 m_size;

    public CTile m_animStand;
    public CTile m_animRun;
    public CTile m_animJump;
    public CTile m_animFight;
    public CTile m_animDead;

    public bool m_emitLight;
    public float m_regenSpeed;
    public bool m_canDive;
    public bool m_immuneToFire;

    public CUDesc(short id, Type unitClass, int tier, float speed, Vector2 size, int hpMax, int armor, string texture = null,
                CTile animStand = null, CTile animRun = null, CTile animJump = null, CTile animFight = null, CTile animDead = null)
    {
        // The display name is looked up with the key "U" followed by the id.
        m_name = SLoc.GetText("U" + id);
        // A duplicate id is logged here, but Dictionary.Add on the next line still throws for that
        // id.
        if (GUnits.m_dicoUDescs.ContainsKey(id))
        {
            Debug.LogError("Error, CUDesc id " + id + "(" + m_name + ") duplicated\n");
        }
        GUnits.m_dicoUDescs.Add(id, this);
        m_id = id;
        m_tier = tier;
        m_unitClass = unitClass;
        m_speedMax = speed;
        m_hpMax = hpMax;
        m_armor = armor;

        m_size = size;
        m_animStand = animStand;
        m_animRun = animRun;
        m_animJump = animJump;
        m_animFight = animFight;
        m_animDead = animDead;

        // This is a virtual call from the constructor, so an override runs before the derived
        // constructor body. The override can rely only on base fields and on the derived class's
        // field initializers.
        LoadSprites(texture);
    }

    protected virtual void LoadSprites(string texture)
    {
        LoadTileSprites(m_animStand, texture);
        LoadTileSprites(m_animRun, texture);
        LoadTileSprites(m_animJump, texture);
        LoadTileSprites(m_animFight, texture);
        LoadTileSprites(m_animDead, texture);
    }

    protected void LoadTileSprites(CTile tile, string texture)
    {
        // Null tiles are skipped, so an animation left out of the constructor loads nothing.
        if(tile != null)
        {
            tile.CreateSprite(texture);
        }
    }
}
