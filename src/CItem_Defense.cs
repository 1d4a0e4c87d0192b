/*
 * Describes turrets and other defensive items: their range, firing arc, attack data and the sprite
 * of the unit they spawn. The range outline is drawn on a shared GUI line renderer in one of two
 * modes. With m_displayRangeOnCells set, it traces the cell edges that separate cells inside the
 * attack range from cells outside it. Otherwise it draws a smooth arc, closed into a wedge when
 * the firing arc is less than a full turn.
 */
using UnityEngine;

public class CItem_Defense : CItemCell
{
    public CAttackDesc m_attack;
    public float m_rangeDetection;
    public float m_angleMinDeg;
    public float m_angleMaxDeg;
    public CTile m_tileUnit;
    public bool m_displayRangeOnCells;

    public CItem_Defense(ushort id, CTile tile, CTile tileIcon, ushort hpMax, uint mainColor, float rangeDetection, float angleMin, float angleMax, CAttackDesc attack, CTile tileUnit)
        : base(id, tile, tileIcon, hpMax, mainColor, CItemCell.Anchor.Bottom_Small)
    {
        m_rangeDetection = rangeDetection;
        m_angleMinDeg = angleMin;
        m_angleMaxDeg = angleMax;
        m_attack = attack;
        m_tileUnit = tileUnit;
        // The unit sprite comes from the same "items_defenses" texture as the item.
        if (m_tileUnit != null) { m_tileUnit.CreateSprite("items_defenses"); }
		m_categoryId = "CITEM_DEFENSE";
		m_tileTextureName = "items_defenses";
    }

	public override void Activate(int2 pos)
	{
		// The unit placed in this cell is told first, then the base activation runs.
		SSingleton<SUnits>.Inst.GetUnitDefenseInCell(pos).OnActivate();
		base.Activate(pos);
	}

    protected override string GetAdditionalDesc()
    {
        // The cooldown is turned into shots per second, rounded to one decimal, so 0.5 gives 2.0;
        // a zero cooldown shows 0 instead of dividing by zero.
        return SLoc.GetText("TURRET_ADD_DESC", false, m_hpMax, m_attack.m_damage, m_attack.m_cooldown > 0f ? SMisc.Round(1f / m_attack.m_cooldown, 1) : 0f);
    }

	internal void DisplayRangeLine(int2 cellPos)
	{
		// The circle is centred on the middle of the cell, not on its corner.
		Vector2 m = (Vector2)cellPos + Vector2.one * 0.5f;
		int n = 0;
		if (m_displayRangeOnCells)
		{
			// Reserves points for the walk below, which writes two points per step plus the final
			// one; range 3 gives (1 + 6) * 8 + 1 = 57.
			SParticles.gui_line.DrawLine((1 + (int)m_attack.m_range * 2) * 8 + 1);
			// The walk starts on the cell just past the range to the right, so it begins on the
			// circle's edge.
			int2 start = cellPos + int2.right * (int)(m_attack.m_range + 1);
			int2 end = start;
			int2 oldPos = int2.zero;
			int2 newPos;
			float range2 = m_attack.m_range * m_attack.m_range;
			// Caps the walk at 200 steps in case it never gets back to its start.
			for (int safety = 0; safety < 200; safety++)
			{
				// Each corner of the current cell is tested against the range. A side whose two
				// corners disagree is crossed by the circle, and the walk moves along that side.
				bool leftUp = ((Vector2)start + new Vector2(-0.5f, +0.5f) - m).sqrMagnitude < range2;	// left up
                bool rightUp = ((Vector2)start + new Vector2(+0.5f, +0.5f) - m).sqrMagnitude < range2;	// right up
                bool leftDown = ((Vector2)start + new Vector2(-0.5f, -0.5f) - m).sqrMagnitude < range2;	// left down
                bool rightDown = ((Vector2)start + new Vector2(+0.5f, -0.5f) - m).sqrMagnitude < range2;	// right down
				// If we have one wall between two cells
				if (leftUp != rightUp && oldPos != start + int2.up) { newPos = start + int2.up; }          	// up
				else if (leftDown != rightDown && oldPos != start - int2.up) { newPos = start - int2.up; }     	// down
				else if (rightDown != rightUp && oldPos != start + int2.right) { newPos = start + int2.right; }	// right
				else if (leftDown != leftUp && oldPos != start - int2.right) { newPos = start - int2.right; }	// left
				else { break; }	// end of circle arc
				SParticles.gui_line.m_lineRenderer.SetPosition(n++, (Vector3)start);
                // The segment stops just short of the next point so that segments stay apart.
                SParticles.gui_line.m_lineRenderer.SetPosition(n++, (Vector3)((Vector2)start + (newPos - start) * 0.999f));
				oldPos = start;
				start = newPos;
				// Getting back to the start cell closes the outline.
				if (start == end) { break; } // We did a full circle arc, all walls have been done
			}
			SParticles.gui_line.m_lineRenderer.SetPosition(n++, (Vector3)end);
		}
		else
		{
			// An arc of 360° or more is treated as a full circle from 0 to 2π.
			bool angleRangeFullCircle = (m_angleMaxDeg - m_angleMinDeg >= 360);
			float angleRangeMin = angleRangeFullCircle ? 0 : m_angleMinDeg * Mathf.Deg2Rad;
			float angleRangeMax = angleRangeFullCircle ? 360 * Mathf.Deg2Rad : m_angleMaxDeg * Mathf.Deg2Rad;
			// One point per 0.1 rad plus the end point; partial arcs also need four wedge points.
			// A 90° arc gives 15 + 1 + 5 = 21.
			int nbPts = (int)((angleRangeMax - angleRangeMin) / 0.1f) + 1 + (angleRangeFullCircle ? 1 : 5);
			SParticles.gui_line.DrawLine(nbPts);
			for (float a = angleRangeMin; a < angleRangeMax; a += 0.1f)
			{
				SParticles.gui_line.m_lineRenderer.SetPosition(n++, m + SMisc.GetVector(a, m_attack.m_range));
			}
			SParticles.gui_line.m_lineRenderer.SetPosition(n++, m + SMisc.GetVector(angleRangeMax, m_attack.m_range)); // Next to last
			if (!angleRangeFullCircle)
			{
				// The wedge goes out to the arc end, back to the centre, then out to the arc
				// start.
				SParticles.gui_line.m_lineRenderer.SetPosition(n++, m + SMisc.GetVector(angleRangeMax + 0.001f, m_attack.m_range)); // Last
				SParticles.gui_line.m_lineRenderer.SetPosition(n++, m + SMisc.GetVector(angleRangeMax, 0.001f)); // Next to last
				SParticles.gui_line.m_lineRenderer.SetPosition(n++, m); // Center
				SParticles.gui_line.m_lineRenderer.SetPosition(n++, m + SMisc.GetVector(angleRangeMin, m_attack.m_range)); // First
			}
		}
	}
}
