/*
 * Describes a ground surface: its opaque material, its sorting order and, if given a top tile, the
 * sprites for its top edge cut from the shared surface-tops atlas. Top sprites are built lazily on
 * the first read of SpTop. The left and right caps and the alternate top are set only after that.
 */
using UnityEngine;

public class CSurface
{
    public  bool				    m_isBackground;
	public  string				    m_surfaceTexture;
	public  CAssetMaterial			m_surfaceMat;
	public	int						m_sortingOrder;

	private int2					m_topTileCoords;
	private Sprite					m_spTop;
	public  Sprite					m_spTopAlt;
	public  Sprite					m_spTopL;
	public  Sprite					m_spTopR;
	public  CSurface				m_surfaceGrass;
	public 	CSurface				m_surfaceGrassWet;
	public CTile					m_topIcon;

	private bool					m_hasAltTop;
	private bool					m_isGrassWet;

	// CONSTRUCTORS
    public CSurface(string surfaceTexture, int surfaceSortingOrder, int topTileI = -1, int topTileJ = -1, bool hasAltTop = false, CSurface surfaceGrass = null, CSurface surfaceGrassWet = null, bool isGrassWet = false)
	{
		if (surfaceTexture != null)
		{
			m_surfaceTexture = "surfaces/" + surfaceTexture;
			m_surfaceMat = SResources.GetMaterial("SurfaceOpaque", m_surfaceTexture);
		}

		m_sortingOrder = surfaceSortingOrder;
		m_hasAltTop = hasAltTop;
		m_isGrassWet = isGrassWet;

		if (topTileI >= 0)
		{
			m_topTileCoords = new int2(topTileI, topTileJ);

			m_surfaceGrass = surfaceGrass;
			m_surfaceGrassWet = surfaceGrassWet;
			m_topIcon = new CTile(topTileI, topTileJ);
			// Surface top tiles are 128 by 64, so the size is set before CreateSprite cuts the
			// icon.
			m_topIcon.m_tileSize = new int2(128, 64);
			m_topIcon.CreateSprite("surfaces/_surface_tops");
		}
	}

	/// <summary>
	/// One top tile is 128 by 64 pixels in the atlas, that is 8 and 4 columns of 16 pixels.
	/// </summary>
	public const int w = 16 * 8;
	public const int h = 16 * 4;

	/// <summary>
	/// A shared surface with no texture and no top tile.
	/// </summary>
	public static CSurface		None = new CSurface(null, 0);

	public Sprite				SpTop
	{
		get
		{
			if (m_spTop == null)
				InitSprites();
			return m_spTop;
		}
	}

	public void InitSprites()
	{
		Texture top = m_isGrassWet
						? SResources.GetTexture(string.Empty, true).Texture
						: SResources.GetTexture("surfaces/_surface_tops").Texture as Texture2D;

        m_spTop = Sprite.Create(top as Texture2D,
			                    new Rect(m_topTileCoords.x * w + 16, top.height - (m_topTileCoords.y + 1) * h, w -2*16, h),
			                    new Vector2(0.5f, 0), 100);
		if (m_hasAltTop)
            m_spTopAlt = Sprite.Create(top as Texture2D,
				                       new Rect(m_topTileCoords.x * w + 16, top.height - (m_topTileCoords.y + 1) * h - h, w - 2 * 16, h),
			                           new Vector2(0.5f, 0), 100);
        m_spTopL = Sprite.Create(top as Texture2D,
			                     new Rect(m_topTileCoords.x * w, top.height - (m_topTileCoords.y + 1) * h, 16, h),
			                     new Vector2(1, 0), 100);
        m_spTopR = Sprite.Create(top as Texture2D,
			                     new Rect(m_topTileCoords.x * w + (8 - 1) * 16, top.height - (m_topTileCoords.y + 1) * h, 16, h),
			                     new Vector2(0, 0), 100);
	}
}
