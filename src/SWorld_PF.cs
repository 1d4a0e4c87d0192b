/*
 * Runs an A* search over the cell grid for one monster. It returns only the cell to step to first
 * and reports a block on the route through an out parameter. GetPath stores the monster, its
 * damage rate, the current cell and the goal in fields that AddMove and GetMoveCost read. Per-cell
 * cost, parent and closed flags live in CCellLocal. The cost of a move is its distance over top
 * speed, plus block HP over damage rate when the move enters a block.
 */
using UnityEngine;
using System.Collections.Generic;

public class SWorld_PF : SSingleton<SWorld_PF>
{
    /// <summary>
    /// Search stamp: each search increments it. A cell carrying a different stamp holds data from
    /// an earlier search and is reset on first touch, so the grid never needs clearing.
    /// </summary>
    static int m_pfCount = 1;
    const int m_gs = 128;

    int2 m_cellStartPos;
    int2 m_cellEndPos;
    int2 m_pPos;
    CUnitMonster m_monster;
    float m_dps;

    OpenList m_openMap = new OpenList();

    public int2 GetPath(CUnitMonster m, Vector2 dest, out Vector2 solutionFirstBlockCenter)
    {
        solutionFirstBlockCenter = Vector2.zero;
        // A goal more than 61 units away is refused at once; the check compares squared lengths.
        if ((dest - m.PosCenter).sqrMagnitude > Mathf.Pow(61, 2))
        {
            return int2.negative;
        }
        m_monster = m;
        m_dps = m.UDescMonster.m_attackDesc.GetDPS();
        m_pfCount++;

        m_cellStartPos = new int2(m.PosCenter);
        m_cellEndPos = new int2(dest);

        if (G.m_debug && G.m_debugPFDetails)
        {
            SMisc.DrawCell(m_cellStartPos, new Color(0.7f, 0.5f, 0.7f, 1), 0.3f);
        }

        CCellLocal cl = SWorld.GetCellLocal(m_cellStartPos.x, m_cellStartPos.y);
        cl.m_pfClosed = false;
        cl.m_pfG = 0;
        cl.m_pfParentCellPos = int2.negative;
        cl.m_pfCount = m_pfCount;

        m_openMap.Clear();
        m_openMap.AddOrUpdateNode(m_cellStartPos, 0);

        int breakCount;
        // At most 1024 cells are expanded. If the goal is not reached by then, or the open list
        // empties, the method returns int2.negative.
        for (breakCount = 0; breakCount++ < 1024; )
        {
            m_pPos = m_openMap.PopBest();
            if (m_pPos == int2.negative)
            {
                break;
            }

            SWorld.GetCellLocal(m_pPos.x, m_pPos.y).m_pfClosed = true;

            if (m_pPos == m_cellEndPos)
            {
                return GetSolution(ref solutionFirstBlockCenter);
            }


            if (m_monster is CUnitFish || m_monster is CUnitBird || m_monster is CUnitWall)
            {
                // A fish may enter a cell with under 0.4 water, but it does not expand from that
                // cell.
                if (m_monster is CUnitFish && SWorld.Grid[m_pPos.x, m_pPos.y].m_water < 0.4f)
                {
                    continue;
                }
                AddMove(int2.right, 1);
                AddMove(-int2.right, 1);
                AddMove(int2.up, 1);
                AddMove(-int2.up, 1);

                bool r = SWorld.Grid[m_pPos.x + 1, m_pPos.y].IsPassable();
                bool u = SWorld.Grid[m_pPos.x, m_pPos.y + 1].IsPassable();
                bool l = SWorld.Grid[m_pPos.x - 1, m_pPos.y].IsPassable();
                bool d = SWorld.Grid[m_pPos.x, m_pPos.y - 1].IsPassable();

                // Fish and birds need both adjacent straight cells passable to move diagonally,
                // while wall units need only one. With right open and up blocked, only a wall unit
                // tries (1, 1).
                if ((m_monster is CUnitWall) ? (r || u) : (r && u)) { AddMove(new int2(1, 1), 1.414213f); }
                if ((m_monster is CUnitWall) ? (u || l) : (u && l)) { AddMove(new int2(-1, 1), 1.414213f); }
                if ((m_monster is CUnitWall) ? (l || d) : (l && d)) { AddMove(new int2(-1, -1), 1.414213f); }
                if ((m_monster is CUnitWall) ? (d || r) : (d && r)) { AddMove(new int2(1, -1), 1.414213f); }
            }
            else
            {
                AddMove(int2.right, 1);
                AddMove(-int2.right, 1);
                AddMove(new int2(1, 1), 1.414f);
                AddMove(new int2(-1, 1), 1.414f);

                // && binds tighter than ||, so stepping down is allowed for a ground unit in
                // water, or whenever the cell below is a platform.
                if (m_monster is CUnitGround && m_monster.IsInWater() || SWorld.Grid[m_pPos.x, m_pPos.y - 1].IsContentPlatform())
                {
                    AddMove(-int2.up, 1);
                }

                // When the cell above is open, each side i = -1, 1 also gets a jump of one across
                // and two up. If the side cell and the cell above it are open, it also gets a jump
                // of two across and one up. Both jumps cost the square root of 5.
                for (int i = -1; i <= 1; i += 2)
                {
                    if (SWorld.Grid[m_pPos.x, m_pPos.y + 1].IsPassable())
                    {
                        AddMove(new int2(1 * i, 1), 1.414213f);
                        if (SWorld.Grid[m_pPos.x, m_pPos.y + 2].IsPassable())
                        { 
                            AddMove(new int2(1 * i, 2), 2.236f);
                        }
                        if (SWorld.Grid[m_pPos.x + 1 * i, m_pPos.y].IsPassable() &&
                            SWorld.Grid[m_pPos.x + 1 * i, m_pPos.y + 1].IsPassable())
                        {
                            AddMove(new int2(2 * i, 1), 2.236f);
                        }
                    }
                }
            }
        }

        return int2.negative;
    }

    void AddMove(int2 move, float moveDist)
    {
        int2 newPos = m_pPos + move;
        // A wall unit enters only cells that have a background surface or backwall, or that have a
        // block beside, above or below them.
        if (m_monster is CUnitWall && 
            !SWorld.Grid[newPos.x, newPos.y].HasBgSurfaceOrBackwall() &&
            !SWorld.Grid[newPos.x - 1, newPos.y].IsContentBlock() &&
            !SWorld.Grid[newPos.x + 1, newPos.y].IsContentBlock() &&
            !SWorld.Grid[newPos.x, newPos.y - 1].IsContentBlock() &&
            !SWorld.Grid[newPos.x, newPos.y + 1].IsContentBlock())
        {
            return;
        }

        if (m_monster is CUnitFish && !SWorld.Grid[newPos.x, newPos.y].IsPassable())
        {
            return;
        }

        if (!SWorld.GridRectM2.Contains(newPos))
        {
            return;
        }

        // Walking monsters fall. An open target drops until the cell under it is a block or
        // platform, lies at y 1 or below, or 10 steps have passed. For example, a target at y 20
        // over ground at y 15 lands at y 16.
        if (!(m_monster is CUnitBird) && !(m_monster is CUnitFish) && !(m_monster is CUnitWall) && SWorld.Grid[newPos.x, newPos.y].IsPassable())
        {
            for (int i = 0; i < 10; --newPos.y, i++)
            {
                int2 posF = newPos - (int2.up * 1);
                if (posF.y > 1 && !SWorld.Grid[posF.x, posF.y].IsContentBlockOrPlat() && SWorld.GridRect.Contains(posF))
                {
                    continue;
                }
                break;
            }
        }

        // Resets a cell on its first touch in this search; a cell already closed in this search is
        // final.
        CCellLocal cl = SWorld.GetCellLocal(newPos.x, newPos.y);
        if (cl.m_pfCount != m_pfCount)
        {
            cl.m_pfClosed = false;
            cl.m_pfG = float.MaxValue;
            cl.m_pfParentCellPos = int2.negative;
            cl.m_pfCount = m_pfCount;
        }
        else
        {
            if (cl.m_pfClosed)
            {
                return;
            }
        }

        float gCost = GetMoveCost(newPos, moveDist);

        // A new cost must beat the stored one by at least 0.1. Fresh cells hold float.MaxValue, so
        // their first cost always passes.
        if (cl.m_pfG < gCost + 0.1f)
        {
            return;
        }

        if (G.m_debug && G.m_debugPFDetails)
        {
            SMisc.DrawArrow(m_pPos + 0.5f * Vector2.one, newPos + 0.5f * Vector2.one, new Color(0.7f, 0.5f, 0.7f, 1), 0.3f, 0.1f, 0);
        }

        cl.m_pfParentCellPos = m_pPos;
        cl.m_pfG = gCost;

        // The open-list priority is the cost so far plus 1.2 times the straight distance to the
        // goal.
        float hCost = cl.m_pfG + (m_cellEndPos - newPos).magnitude * 1.2f;
        m_openMap.AddOrUpdateNode(newPos, hCost);
    }

    float GetMoveCost(int2 newPos, float moveDist)
    {
        // Example: a step of 1 at speed 5, from a cell of cost 2 into a block of 100 HP, with a
        // damage rate of 40, gives 2 + 0.2 + 2.5 = 4.7.
        return SWorld.GetCellLocal(m_pPos.x, m_pPos.y).m_pfG + 
            moveDist / m_monster.UDesc.m_speedMax +  
            (SWorld.Grid[newPos.x, newPos.y].IsPassable() ? 0 : SWorld.Grid[newPos.x, newPos.y].m_contentHP / m_dps);
    }

    int2 GetSolution(ref Vector2 solutionFirstBlockCenter)
    {
        int2 nPos = m_pPos;
        int2 nPos2 = nPos;
        int2 nPosFirst = nPos;
        int breakCount;
        // Walks parent links back from the goal. nPosFirst ends on the cell one step from the
        // start, or on the goal if the goal is the start.
        for (breakCount = 0; nPos != m_cellStartPos && nPos != int2.negative && breakCount++ < 500; )
        {
            nPos2 = nPosFirst;
            nPosFirst = nPos;
            nPos = SWorld.GetCellLocal(nPos.x, nPos.y).m_pfParentCellPos;

            if (G.m_debug && G.m_debugPF)
            {
                SMisc.DrawArrow(nPos + Vector2.one * 0.5f, nPosFirst + Vector2.one * 0.5f, Color.magenta, 0.3f, 0, 0.3f);
            }

            // Each block found on the way back overwrites the result, so the block nearest the
            // start wins; the goal cell itself is never checked.
            if (SWorld.Grid[nPos.x, nPos.y].IsContentBlock())
            {
                solutionFirstBlockCenter = nPos + Vector2.one * 0.5f;
            }
        }
        // If the first step is diagonally up and the cell above the start is a block, that block
        // is reported instead.
        if (nPosFirst - nPos == int2.one || nPosFirst - nPos == new int2(-1, 1))
        {
            if (SWorld.Grid[nPos.x, nPos.y + 1].IsContentBlock())
            {
                solutionFirstBlockCenter = nPos + new Vector2(0.5f, 1.5f);
            }
        }
        if(breakCount >= 500)
        {
            Debug.Log("SOLUTION ERROR : " + nPos + "<=" + nPosFirst + "<=" + nPos2 + "\n");
        }
        return nPosFirst;
    }

    /// <summary>
    /// Unsorted open list kept in two parallel lists that are reused between searches. Clear only
    /// resets the count, and later slots are overwritten.
    /// </summary>
    class OpenList
    {
        List<float> m_nodesH = new List<float>(1024);
        List<int2> m_nodesPos = new List<int2>(1024);
        int m_count = 0;

        public void Clear()
        {
            m_count = 0;
        }

        public bool AddOrUpdateNode(int2 pos, float newH)
        {
            // A position already in the list keeps the lower of its two priorities. The return
            // value says whether the node was added or lowered.
            for (int i = 0; i < m_count; i++)
            {
                if (m_nodesPos[i] == pos)
                {
                    bool wasUpdated = newH < m_nodesH[i];
                    m_nodesH[i] = Mathf.Min(m_nodesH[i], newH);
                    return wasUpdated;
                }
            }
            // Add pos

            if (m_count >= m_nodesPos.Count)
            {
                m_nodesPos.Add(pos);
            }
            else
            {
                m_nodesPos[m_count] = pos;
            }
            if (m_count >= m_nodesH.Count)
            {
                m_nodesH.Add(newH);
            }
            else
            {
                m_nodesH[m_count] = newH;
            }

            m_count++;
            return true;
        }

        public int2 PopBest()
        {
            if (m_count <= 0)
            {
                return int2.negative;
            }
            int bestI = 0;

            // Scans linearly for the lowest priority, with the earliest index winning ties. The
            // last live entry then fills the gap.
            for (int i = 1; i < m_count; i++)
            {
                if (m_nodesH[i] < m_nodesH[bestI])
                {
                    bestI = i;
                }
            }

            int2 res = m_nodesPos[bestI];
            m_nodesPos[bestI] = m_nodesPos[m_count - 1];
            m_nodesH[bestI] = m_nodesH[m_count - 1];
            m_count--;
            return res;
        }
    }
}
