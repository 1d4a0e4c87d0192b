/*
 * Registers each background surface in GSurfaces.BgSurfacesList and uses its index there as m_id.
 */
using System.Collections.Generic;
using UnityEngine;

public class CSurfaceBg : CSurface
{
	public int 		m_id;
	public bool		m_preventJetpack;

	public CSurfaceBg(string surfaceTexture, int surfaceSortingOrder)
		: base(surfaceTexture, surfaceSortingOrder)
	{
        if (GSurfaces.BgSurfacesList == null)
		{
			GSurfaces.BgSurfacesList = new List<CSurfaceBg>();
			// Slot 0 holds null, so ids start at 1, no surface gets id 0, and the list can be
			// indexed directly by m_id.
			GSurfaces.BgSurfacesList.Add(null);  // NEVER USE FIRST CELL
		}

		m_id = GSurfaces.BgSurfacesList.Count;
		GSurfaces.BgSurfacesList.Add(this);
	}
}
