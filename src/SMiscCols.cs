using UnityEngine;

/// <summary>
/// Collision helpers. Each returns the hit position, or Vector2.zero when nothing is hit.
/// </summary>
public static class SMiscCols
{
	//================================================================================
	// Walks the cells crossed by the segment and returns the point where it enters the first
	// blocking cell (outside the grid blocks too). ignoreStartCell: the cell holding 'from' never
	// blocks (bullets already checked it, turrets fire from their own cell). platformsBlock:
	// platforms stop the segment as well.
	//================================================================================
	public static Vector2 CheckCol_SegmentGround(Vector2 from, Vector2 to, bool ignoreStartCell = false, bool platformsBlock = false)
	{
		Vector2 d = to - from;
		int x = Mathf.FloorToInt(from.x), y = Mathf.FloorToInt(from.y);
		int xEnd = Mathf.FloorToInt(to.x), yEnd = Mathf.FloorToInt(to.y);
		if (!ignoreStartCell && IsBlocking(x, y, platformsBlock))
			return from;
		int stepX = d.x > 0 ? 1 : -1, stepY = d.y > 0 ? 1 : -1;
		float tDeltaX = d.x != 0 ? Mathf.Abs(1f / d.x) : float.MaxValue;
		float tDeltaY = d.y != 0 ? Mathf.Abs(1f / d.y) : float.MaxValue;
		float tMaxX = d.x > 0 ? (x + 1 - from.x) / d.x : d.x < 0 ? (from.x - x) / -d.x : float.MaxValue;
		float tMaxY = d.y > 0 ? (y + 1 - from.y) / d.y : d.y < 0 ? (from.y - y) / -d.y : float.MaxValue;
		for (int n = Mathf.Abs(xEnd - x) + Mathf.Abs(yEnd - y); n > 0; n--)
		{
			float t;
			if (tMaxX < tMaxY)
			{
				x += stepX;
				t = tMaxX;
				tMaxX += tDeltaX;
			}
			else
			{
				y += stepY;
				t = tMaxY;
				tMaxY += tDeltaY;
			}
			if (t > 1)
				break;
			if (IsBlocking(x, y, platformsBlock))
				return from + d * t;
		}
		return Vector2.zero;
	}

	//================================================================================
	// A circle of radius moving from 'from' to 'to' against the unit's collision rect: returns the
	// circle's centre at first contact ('from' if already touching)
	//================================================================================
	public static Vector2 CheckCol_UnitMovingCircle(CUnit unit, Vector2 from, Vector2 to, float radius)
	{
		Rect r = unit.GetRectCol();
		float xMin = r.xMin - radius, xMax = r.xMax + radius, yMin = r.yMin - radius, yMax = r.yMax + radius;
		Vector2 d = to - from;
		float tEnter = 0, tExit = 1;
		if (!Slab(from.x, d.x, xMin, xMax, ref tEnter, ref tExit) || !Slab(from.y, d.y, yMin, yMax, ref tEnter, ref tExit))
			return Vector2.zero;
		return from + d * tEnter;
	}

	//================================================================================
	//================================================================================
	// Outside the grid is solid
	public static bool IsSolid(int x, int y)
	{
		if (x < 0 || y < 0 || x >= G.m_gs.x || y >= G.m_gs.y)
			return true;
		return !SWorld.Grid[x, y].IsPassable();
	}

	private static bool IsBlocking(int x, int y, bool platformsBlock)
	{
		return IsSolid(x, y) || (platformsBlock && SWorld.Grid[x, y].IsContentPlatform());
	}

	// Narrows [tEnter, tExit] to the part of the move inside [min, max] on one axis
	private static bool Slab(float p, float d, float min, float max, ref float tEnter, ref float tExit)
	{
		if (d == 0)
			return p >= min && p <= max;
		float t0 = (min - p) / d, t1 = (max - p) / d;
		if (t0 > t1)
		{
			float tmp = t0;
			t0 = t1;
			t1 = tmp;
		}
		tEnter = Mathf.Max(tEnter, t0);
		tExit = Mathf.Min(tExit, t1);
		return tEnter <= tExit;
	}
}
