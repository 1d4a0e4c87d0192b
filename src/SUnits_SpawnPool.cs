/*
 * Keeps a static pool of monster unit descriptors, each with an enabled flag and a weight, and
 * picks one to spawn by weighted random roll. Add enables descriptors; Reset disables all without
 * removing them. At night, types with many living monsters, or with monsters whose pathfinding
 * failed, are less likely to be picked. By day, every enabled type has equal odds.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class SUnits_SpawnPool
{
    class CUDescParams
    {
        public float   m_proba = 0;
        public bool    m_spawn = true;
    }
    static Dictionary<CUDesc, CUDescParams>  m_dicoParams = new Dictionary<CUDesc, CUDescParams>();

    static public void    Reset()
    {
        // Entries stay in the dictionary, so a later Add re-enables them.
        foreach (var kvp in m_dicoParams)
            kvp.Value.m_spawn = false;
    }

    static public void    Add(CUDesc u1, CUDesc u2, CUDesc u3 = null, CUDesc u4 = null)
    {
        Add(u1);
        Add(u2);
        Add(u3);
        Add(u4);
    }

    static public void    Add(CUDesc udesc)
    {
        if (udesc == null)
            return;
        if (!m_dicoParams.ContainsKey(udesc))
            m_dicoParams[udesc] = new CUDescParams();
        m_dicoParams[udesc].m_spawn = true;
    }

    static public CUDesc  GetUnitToSpawn(bool isNight)
    {
        foreach (var kvp in m_dicoParams)
            kvp.Value.m_proba = 0;

        // calculate repartition
        for (int i = 0; i < G.m_units.Count; i++)
        {
            var u = G.m_units[i] as CUnitMonster;
            if (u == null)
                continue;
            if (!u.IsAlive())
                continue;
            if (!m_dicoParams.ContainsKey(u.UDesc))
                continue;
            // A monster whose last pathfind failed weighs ten times a successful one.
            m_dicoParams[u.UDesc].m_proba += u.IsLastPathfindSuccessful() ? 1 : 10;
        }

        // Use inverse proba
        float  tot = 0;
        foreach (var kvp in m_dicoParams)
        {
            if( !kvp.Value.m_spawn )
                continue;
            if (!isNight)
                kvp.Value.m_proba = 1;
            else
                kvp.Value.m_proba = kvp.Value.m_proba == 0 ? 2 : 1 / kvp.Value.m_proba;
            tot += kvp.Value.m_proba;
        }

        // Select
        CUDesc choice = null;
        // With no enabled entries, tot is 0 and choice stays null.
        float  roll = UnityEngine.Random.value * tot;
        float  cur = 0;
        foreach (var kvp in m_dicoParams)
        {
            if (!kvp.Value.m_spawn)
                continue;
            cur += kvp.Value.m_proba;
            if (cur >= roll)
            {
                choice = kvp.Key;
                break;
            }
        }

        return choice;
    }

    static public void   DebugPool()
    {
        string s = string.Empty;
        foreach (var kvp in m_dicoParams)
        {
            if( !kvp.Value.m_spawn )
                continue;
            // Shows the weights from the last GetUnitToSpawn call.
            s += kvp.Key.m_name + "(" + kvp.Value.m_proba + ") | ";
        }
        Debug.Log(s + "\n");
    }

}
