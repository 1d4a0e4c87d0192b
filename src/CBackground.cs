/*
 * Background layers register themselves in a shared list and are drawn back to front by
 * DrawBackgrounds. The order is full-screen static layers for day, night and rain, then a back
 * cloud band, back parallax tiles, a front cloud band and front parallax tiles. A static layer
 * appears only while the gMin–gMax rows overlap its Y range. Parallax layers sit on a tile grid
 * that moves slower than the camera, and clouds also drift with simulation time. Sun light tints
 * clouds and parallax tiles and fades the night layer in.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class CBackground
{
	/// <summary>
	/// The sprite is loaded once here from Textures. Parallax types need a non-null parralaxCoords
	/// list, because DrawBackgroundParralax iterates it without a check.
	/// </summary>
	public CBackground(string spriteName, CBackground.Type type, List<int2> parralaxCoords = null, int staticYMin = -1, int staticYMax = -1, bool isStaticMoving = false)
	{
		GBackgrounds.m_backgrounds.Add(this);
		this.m_sprite = Resources.Load<Sprite>("Textures/" + spriteName);
		this.m_type = type;
		this.m_parralaxCoords = parralaxCoords;
		this.m_staticYMin = staticYMin;
		this.m_staticYMax = staticYMax;
		this.m_isStaticMoving = isStaticMoving;
	}

	public static void DrawBackgrounds(int2 gMin, int2 gMax)
	{
		float light = G.m_sunLight / 1f;
		CBackground.DrawBackgroundStatic(gMin, gMax, CBackground.Type.Static, Color.white);
		if (light < 0.999f)
		{
			// The night layer's alpha is the complement of sun light, so light 0.3 draws it at
			// alpha 0.7 over the day layer.
			CBackground.DrawBackgroundStatic(gMin, gMax, CBackground.Type.StaticNight, new Color(1f, 1f, 1f, 1f - light));
		}
		if (SGame.RainRate > 0f)
		{
			// Rain alpha scales with the rain rate: a rate of 0.5 gives alpha 0.4.
			CBackground.DrawBackgroundStatic(gMin, gMax, CBackground.Type.StaticRain, new Color(light, light, light, 0.8f * SGame.RainRate));
		}
		CBackground.DrawCloud(gMin, gMax, SResources.m_spCloudBack.Sprite, 8f, new Color(light, light, light, 1f));
		CBackground.DrawBackgroundParralax(gMin, gMax, CBackground.Type.ParralaxBack, 4f);
		CBackground.DrawCloud(gMin, gMax, SResources.m_spCloudFront.Sprite, 3f, new Color(light, light, light, 1f));
		CBackground.DrawBackgroundParralax(gMin, gMax, CBackground.Type.ParralaxFront, 2f);
	}

	public static void DrawBackgroundStatic(int2 gMin, int2 gMax, CBackground.Type type, Color color)
	{
		Vector2 camPos = G.m_cameraWorld.transform.position;
		// A square sized to the wider screen axis. With orthographic size 5 on a 16:9 screen, each
		// side is 10 × 1.78 ≈ 17.8 world units, so the sprite covers the view both ways.
		Vector2 size = Vector2.one * G.m_cameraWorld.orthographicSize * 2f * Mathf.Max(1f, (float)Screen.width / Screen.height);
		for (int i = 0; i < GBackgrounds.m_backgrounds.Count; i++)
		{
			CBackground background = GBackgrounds.m_backgrounds[i];
			if (background.m_type == type)
			{
				// The layer is drawn only when the row span gMin.y–gMax.y overlaps the open range
				// between staticYMin and staticYMax.
				if ((float)gMax.y > background.m_staticYMin && (float)gMin.y < background.m_staticYMax)
				{
					if (background.m_isStaticMoving)
					{
						// A moving layer is drawn at double size and shifted back by camPos/1024
						// of the view width. A camera 512 units to the right slides it by half a
						// view width.
						CMesh<CMeshSprite>.Get("World").Draw(camPos + size / 2f - camPos / 1024f * size.x, size * 2f, background.m_sprite, color, 0f, false, false);
					}
					else
					{
						CMesh<CMeshSprite>.Get("World").Draw(camPos, size, background.m_sprite, color, 0f, false, false);
					}
				}
			}
		}
	}

	public static void DrawCloud(int2 gMin, int2 gMax, Sprite sprite, float diviser, Color color)
	{
		Rect camRect = new Rect(G.m_camMin.x, G.m_camMin.y, G.m_camMax.x - G.m_camMin.x, G.m_camMax.y - G.m_camMin.y);
		Vector2 position = G.m_cameraWorld.transform.position;
		// Cloud sprites are scaled so that 96 pixels make 8 world units; a 192×48 sprite becomes
		// 16×4 units.
		Vector2 cloudSize = 8f * sprite.rect.size / 96f;
		// The anchor follows 1 − 1/diviser of the camera's motion. With diviser 8 it moves 7/8 as
		// far, so on screen it shifts by only 1/8 of the camera's movement.
		Vector2 cloudPos = position * (1f - 1f / diviser);
		// X gains a drift of simuTime × 2 / (1 + diviser/6), about 1.33 units per time unit for
		// diviser 3 and 0.86 for diviser 8. The result is then wrapped into one cloud width
		// counted from gMin.x.
		cloudPos.x = gMin.x + (cloudPos.x + G.m_simuTime * 2f / (1f + diviser / 6f) - gMin.x) % cloudSize.x;
		// The test rectangle spans both copies drawn below: it starts one width left of the
		// anchor, is two widths wide, and puts its bottom at the sprite's pivot offset.
		Rect cloudRect = new Rect(cloudPos.x - cloudSize.x, cloudPos.y - sprite.pivot.y / sprite.rect.height * cloudSize.y, cloudSize.x * 2f, cloudSize.y);
		if (camRect.Overlaps(cloudRect))
		{
			// Two copies are drawn one width apart, so the band stays continuous across the wrap
			// point.
			CMesh<CMeshSprite>.Get("World").Draw(cloudPos - Vector2.right * cloudSize.x, 8f, sprite, color, 0f, false, false);
			CMesh<CMeshSprite>.Get("World").Draw(cloudPos, 8f, sprite, color, 0f, false, false);
		}
	}

	public static void DrawBackgroundParralax(int2 gMin, int2 gMax, CBackground.Type type, float parralaxDiviser)
	{
		Rect camRect = new Rect(G.m_camMin.x, G.m_camMin.y, G.m_camMax.x - G.m_camMin.x, G.m_camMax.y - G.m_camMin.y);
		Vector2 position = G.m_cameraWorld.transform.position;
		float light = G.m_sunLight / 1f;
		// The tint blends from white toward sun light with camera height. The factor is 0 (white)
		// at 60% of the default grid height and reaches full sun light at 70%. Lerp clamps outside
		// that band.
		light = Mathf.Lerp(1f, light, 10f * (position.y / G.m_gsDefault.y - 0.6f));
		float tileSize = 128f;
		float tileSizeScaled = tileSize / parralaxDiviser;
		// The tile origin follows 1 − 1/divisor of the camera's motion. Tiles are 128/divisor
		// units wide, so the back layer (4) uses 32-unit tiles and the front layer (2) uses
		// 64-unit tiles.
		Vector2 origin = position * (1f - 1f / parralaxDiviser);
		// Indices run from −1 up to grid size / 128 in each axis; a 1024-wide grid gives columns
		// −1 to 8.
		for (int i = -1; i < G.m_gs.x / tileSize + 1f; i++)
		{
			for (int j = -1; j < G.m_gs.y / tileSize + 1f; j++)
			{
				Sprite sprite = null;
				Vector2 tilePos = new Vector2(origin.x + i * tileSizeScaled, origin.y + j * tileSizeScaled);
				Rect tileRect = new Rect(tilePos.x, tilePos.y, tileSizeScaled, tileSizeScaled);
				if (camRect.Overlaps(tileRect))
				{
					for (int k = 0; k < GBackgrounds.m_backgrounds.Count; k++)
					{
						CBackground background = GBackgrounds.m_backgrounds[k];
						if (background.m_type == type)
						{
							for (int l = 0; l < background.m_parralaxCoords.Count; l++)
							{
								int2 coord = background.m_parralaxCoords[l];
								// A coordinate of −2 matches any column or row. When several
								// layers of this type match a tile, the last match in list order
								// is drawn.
								if (coord.x == i || coord.x == -2)
								{
									if (coord.y == j || coord.y == -2)
									{
										sprite = background.m_sprite;
									}
								}
							}
						}
					}
					if (sprite != null)
					{
						CMesh<CMeshSprite>.Get("World").Draw(tileRect.center, tileRect.size, sprite, new Color(light, light, light, 1f), 0f, false, false);
					}
				}
			}
		}
	}

	public Sprite m_sprite;

	public CBackground.Type m_type;

	public List<int2> m_parralaxCoords;

	public int m_staticYMin;

	public int m_staticYMax;

	public bool m_isStaticMoving;

	public enum Type
	{
		Static,
		StaticNight,
		StaticRain,
		ParralaxFront,
		ParralaxBack,
		/// <summary>
		/// These aliases share the values of ParralaxFront and ParralaxBack, so either spelling
		/// selects the same layer.
		/// </summary>
		Parallax = ParralaxFront,
		ParallaxBig = ParralaxBack
	}
}
