/*
 * Abstract base for world-generation modes: each subclass supplies the spawn position, ground
 * generation, rain and no-water heights and lifecycle hooks, and reuses protected helpers that
 * work on the shared SWorld.Grid. GenerateHeightLine builds a random-walk height per column and
 * writes nothing. The vein helpers walk a floating position and stamp discs through CreateCircle,
 * the only helper that writes cells. CreateVeins reads existing grid content to choose start
 * points and calls GetSpawnPos, so the grid must already be filled before it runs.
 */
using System;

using UnityEngine;

public abstract class CMode
{
    public abstract int2 GetSpawnPos();

    public abstract void GenerateGround();

    public abstract void OnNewGame();

    public abstract void OnPresimulationFinished();

    public abstract int GetRainY();

    public abstract int GetNoWaterY();

    /// <summary>
    /// No-op by default; modes override it to react to a monster hit.
    /// </summary>
    public virtual void OnMonsterHit(CUnitMonster cUnitMonster) { }

    /// <summary>
    /// Defaults to a zero-sized rectangle.
    /// </summary>
    public virtual RectInt GetOrganicRect() => new RectInt();

    protected CItem GetContent(int i, int j) => SWorld.Grid[i, j].GetContent();

    protected int[] GenerateHeightLine(int min, int max, float slopeVariability, float slopeMax, bool specialMiddleFlat = false)
    {
        // One height per grid column.
        int[] res = new int[G.m_gs.x];
        // With int arguments Random.Range returns an int in [min, max), so the start height never
        // equals max.
        float currentValue = UnityEngine.Random.Range(min, max);
        float slope = 0;
        for (int x = 0; x < res.Length; x++)
        {
            // Change slope randomly
            slope += UnityEngine.Random.Range(-slopeVariability, slopeVariability);
            slope = Mathf.Clamp(slope, -slopeMax, slopeMax);
            // Mirror slope if output is out of interval
            currentValue += slope;
            // Reversing the slope makes the line bounce back inside [min, max] on the next steps,
            // while the clamp below fixes the current value.
            if (currentValue < min || currentValue > max) slope = -slope;
            // Sets pixel from value
            currentValue = Mathf.Clamp(currentValue, min, max);
            res[x] = Mathf.RoundToInt(currentValue);
            
            // Fattens terrain at the middle
            if (specialMiddleFlat && Mathf.Abs(0.5f * G.m_gs.x - x) < 32)
            {
                // Lerp clamps t to [0,1]; t = 1.28 - 0.04·d for distance d from the centre, so
                // columns with d ≤ 7 become exactly max+3, d = 20 moves 48% of the way, and d = 31
                // moves 4%.
                res[x] = (int)Mathf.Lerp(res[x], max + 3, 1.28f - 0.04f * Mathf.Abs(0.5f * G.m_gs.x - x));
            }
        }
        return res;
    }

    protected void CreateVeinsDown(CItem item, int jMin, int jMax, int period, float radiusMin, float radiusMax, CSurfaceBg newBgSurface = null)
    {
        for (int i = 0; i < G.m_gs.x; i += period)
        {
            // Jitters each band's centre: with period 40 and i = 0, iSpread is 28–36, and the band
            // spans iSpread-20 to iSpread+20.
            int iSpread = (int)(i + period * (0.7f + UnityEngine.Random.value * 0.2f));
            CreateVeinDown(
                item, jMin, jMax,
                iSpread - period / 2, iSpread + period / 2,
                radiusMin, radiusMax, newBgSurface
            );
        }
    }

    protected void CreateVeinDown(CItem item, int jMin, int jMax, int iMin, int iMax, float radiusMin, float radiusMax, CSurfaceBg newBgSurface = null)
    {
        // Starts at the band's horizontal middle on row jMax, pointing straight down (3π/2), and
        // stops once y reaches jMin.
        Vector2 pos = new Vector2((iMin + iMax) / 2, jMax);
        float angle = 3 * Mathf.PI / 2;
        float radius = radiusMax;
        for (int t = 0; pos.y > jMin; t++)
        {
            // Change slope randomly towards center
            float angleVariability = 0.1f + 0.5f * (Mathf.PI / 2 - Mathf.Abs(angle - 3 * Mathf.PI / 2));
            angle += UnityEngine.Random.Range(-angleVariability, angleVariability);
            angle = Mathf.Clamp(angle, 1.05f * Mathf.PI, 1.95f * Mathf.PI);
            // Mirror slope if output is out of interval
            if (pos.x < iMin && angle < 3 * Mathf.PI / 2 || pos.x > iMax && angle > 3 * Mathf.PI / 2) angle = 3 * Mathf.PI - angle;

            // Change radius randomly
            radius += UnityEngine.Random.Range(-0.1f * radiusMax, 0.1f * radiusMax);
            radius = Mathf.Clamp(radius, radiusMin, radiusMax);

            // The extra upward term is positive only while cos(t/20) > 0.5, periodically slowing
            // the descent by up to one cell per step.
            pos += SMisc.GetVector(angle) + new Vector2(0, Mathf.Max(0, Mathf.Cos(t / 20f) * 2 - 1));

            CreateCircle(item, pos, radius, null, newBgSurface);
        }
    }

    protected void CreateVeins(CItem item, int jMin, int jMax, int period, float lengthMax, float radiusMax, CItem itemToReplace = null, CSurfaceBg newBgSurface = null, int iMin = 0, int iMax = -1)
    {
        // Scaled once per call, so every vein in this call shares the same maximum length.
        lengthMax *= UnityEngine.Random.Range(0.5f, 1);
        // A negative iMax means no right limit.
        for (int i = iMin; i < G.m_gs.x && (iMax < 0 || i < iMax); i += period)
        {
            for (int j = jMin; j < jMax; j += period)
            {
                Vector2 pos = Vector2.zero;
                // Up to 100 tries for a start position on a suitable cell; if none matches, the last
                // random position is used anyway.
                for (int tries = 0; tries < 100; tries++)
                {
                    pos = new Vector2(i, j) + period * (Vector2.one * 0.5f + UnityEngine.Random.insideUnitCircle * 0.4f);
                    CItemCell iItem = SWorld.Grid[Mathf.Min((int)pos.x, G.m_gs.x - 1), (int)pos.y].GetContent();
                    // Accepts a non-empty cell when itemToReplace is null, a cell holding
                    // itemToReplace, or an empty cell when itemToReplace is CItem.None, the same
                    // rule CreateCircle applies.
                    if (itemToReplace == null && iItem != null || (itemToReplace == iItem && itemToReplace == iItem || itemToReplace == CItem.None && iItem == null)) break;
                }
                float radius = 1;
                float angle = UnityEngine.Random.Range(0, 2 * Mathf.PI);
                for (int f = 0; f < lengthMax && radius > 0; f++)
                {
                    // Change radius randomly
                    radius += UnityEngine.Random.Range(-0.1f * radiusMax, 0.1f * radiusMax);
                    // For example, radiusMax 3 keeps radius in [1,3], while radiusMax 0.5 gives
                    // [0.15,0.5] because the floor of 1 below is skipped.
                    radius = Mathf.Clamp(radius, 0.3f * radiusMax, radiusMax);
                    if (radiusMax >= 1)
                    {
                        radius = Mathf.Max(radius, 1);
                    }
                    // Avoid replacing content close to top and bottom spaces
                    if (pos.y >= jMin + radiusMax && pos.y <= jMax - radiusMax) 
                    {
                        // Avoid replacing content inside spawn circle
                        if ((pos - (Vector2)GetSpawnPos()).sqrMagnitude > 200)
                        {
                            CreateCircle(item, pos, radius, itemToReplace, newBgSurface);
                        }
                    }

                    // Advance vein a little
                    pos.x += Mathf.Cos(angle);
                    // Halving the vertical step makes veins run mostly sideways.
                    pos.y += Mathf.Sin(angle) * 0.5f;
                    angle += UnityEngine.Random.Range(-0.3f, 0.3f);
                }
            }
        }
    }

    // Utility function to iterate a circle area for item generation
    protected void CreateCircle(CItem item, Vector2 pos, float radius, CItem itemToReplace = null, CSurfaceBg newBgSurface = null)
    {
        // Discs whose centre lies outside the grid are skipped entirely, even if they overlap its
        // edge.
        if (!SWorld.GridRect.Contains(pos)) return;
        int2 min = new int2(Mathf.Max(0, (int)(pos.x - radius)), Mathf.Max(0, (int)(pos.y - radius)));
        // Bounding box clamped to the grid so indexing stays in range.
        int2 max = new int2(Mathf.Min(G.m_gs.x - 1, Mathf.CeilToInt(pos.x + radius)), Mathf.Min(G.m_gs.y - 1, Mathf.CeilToInt(pos.y + radius)));
        for (int i = min.x; i <= max.x; i++)
        {
            for (int j = min.y; j <= max.y; j++)
            {
                Vector2 circlePos = new Vector2(i - pos.x, j - pos.y);
                CItemCell itemToEvaluate = SWorld.Grid[i, j].GetContent();

                // Strict test: a small radius at a fractional centre can cover no cell at all.
                if (Mathf.Pow(circlePos.x, 2) + Mathf.Pow(circlePos.y, 2) < radius * radius)
                {
                    // Make sure the content can be replaced
                    if (itemToReplace == null && itemToEvaluate != null || (itemToReplace != null && itemToReplace == itemToEvaluate || ((itemToReplace == CItem.None && itemToEvaluate == null))))
                    {
                        // Add content
                        SWorld.Grid[i, j].m_contentId = item != null ? item.m_id : (ushort)0;
                        if (item != null)
                        {
                            // Water is removed only where solid content is placed.
                            SWorld.Grid[i, j].m_water = 0;
                        }

                        // Add background if specified
                        if (newBgSurface != null) SWorld.Grid[i, j].SetBgSurface(newBgSurface == CSurface.None ? null : newBgSurface);
                    }
                }
            }
        }
    }
}
