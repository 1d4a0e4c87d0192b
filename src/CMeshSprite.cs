/*
 * Draws sprites through a SpriteRenderer, tinting them by world light sampled at the sprite's
 * centre. The Draw overloads set the sprite, the colour, a sorting order taken from the shared
 * SDisplay.m_sortingOrder counter, and the transform. DrawGui converts pixel rects, DrawTile picks
 * an animation frame, DrawGuiSpliced lays out nine pieces, and Tint blends into the colour the
 * last Draw left.
 */
using UnityEngine;

public class CMeshSprite : CMesh<CMeshSprite>
{
	public SpriteRenderer		m_spriteRenderer;

	public static void DrawGuiSpliced(SScreen screen, bool isScrolled, Rect rect, Sprite sprite, Color color)
	{
        // The border cuts the sprite into nine pieces; each goes to its matching sub-rect through
        // its own CMesh<CMeshSprite>.Get call, unlit.
        Sprite[] splitSprites		= SSingleton<SDisplay>.Inst.GetSplicedSprite(sprite, sprite.border);

		for(int ii = 0; ii < 9; ++ii)
			CMesh<CMeshSprite>.Get(screen, isScrolled).DrawGui(SSingleton<SDisplay>.Inst.GetSplicedRect(rect, sprite.border, ii), splitSprites[ii], color, 0);
	}

    public override void Init(Transform parent, CLayer layer)
    {
		base.Init(parent, layer);

        m_spriteRenderer			= m_go.AddComponent<SpriteRenderer>();
		m_spriteRenderer.sortingLayerName = layer.m_layerName;
    }

    public CMeshSprite DrawGui(Rect guiRect, Sprite sprite, Color color, float angle = 0)
    {
        // Pixels to world units at 100 per unit; GUI draws pass isLighted false.
        guiRect						= new Rect(guiRect.x * 0.01f, guiRect.y * 0.01f, guiRect.width * 0.01f, guiRect.height * 0.01f);

        return Draw(guiRect.center, guiRect.size, sprite, color, angle, false);
    }

	public void DrawTile(CTile tile, float frame, Vector3 posCenter, bool inverseX = false, float angle = 0, float scale = 1, float alpha = 1, float scaleY = 1)
	{
		if(tile == null)
			return;

        int imageIndex				= (int)frame % tile.m_nbImages;
        Sprite sprite				= tile.m_sprites[imageIndex].Sprite;

		Draw(posCenter, scale, sprite, new Color(1, 1, 1, alpha), angle * Mathf.Rad2Deg, true, inverseX);
		// Runs after Draw so scaleY multiplies only the vertical scale Draw just set.
		m_go.transform.localScale	= new Vector3(m_go.transform.localScale.x, m_go.transform.localScale.y * scaleY, 1.0f);
	}

    public CMeshSprite Draw(Vector2 posCenter, float scale, Sprite sprite, Color color, float angleDeg = 0, bool isLighted = true, bool inverseX = false)
    {
        if(sprite == null)
            return null;

		m_spriteRenderer.sortingOrder	= SDisplay.m_sortingOrder++;
		m_spriteRenderer.sprite			= sprite;

		// colour
		float environmentLight			= isLighted ? SSingleton<SWorld>.Inst.GetLight(posCenter) : 1.0f;
		// Light scales only rgb; alpha passes through.
		m_spriteRenderer.color			= new Color(environmentLight * color.r, environmentLight * color.g, environmentLight * color.b, color.a);

		m_go.transform.position			= posCenter;
        m_go.transform.localScale		= new Vector3(scale * (inverseX ? -1 : 1) * (100.0f / 96.0f), scale * (100.0f / 96.0f), 1.0f);
		m_go.transform.localRotation	= angleDeg == 0 ? Quaternion.identity : Quaternion.Euler(0, 0, angleDeg);

		return this;
    }

    public CMeshSprite Draw(Vector2 posCenter, Vector2 size, Sprite sprite, Color color, float angleDeg = 0, bool isLighted = true, bool inverseX = false)
    {
        if(sprite == null)
            return null;

		m_spriteRenderer.sortingOrder	= SDisplay.m_sortingOrder++;
		m_spriteRenderer.sprite			= sprite;

		// colour
		float environmentLight			= isLighted ? SSingleton<SWorld>.Inst.GetLight(posCenter) : 1.0f;
		m_spriteRenderer.color			= new Color(environmentLight * color.r, environmentLight * color.g, environmentLight * color.b, color.a);

		m_go.transform.position			= posCenter;
        // The rect is taken at 100 pixels per unit: a 50-pixel-wide sprite with size.x 1 gets an x
        // scale of 2.
        m_go.transform.localScale		= new Vector3(size.x * (inverseX ? -1 : 1) / (sprite.rect.width * 0.01f), size.y / (sprite.rect.height * 0.01f));
		m_go.transform.localRotation	= angleDeg == 0 ? Quaternion.identity : Quaternion.Euler(0, 0, angleDeg);

		return this;
    }

	/// <summary>
	/// Must follow a Draw, since the current red channel stands in for the light. The colour moves
	/// toward colorMult times that light by a weight of colorMult.a times that light, so grey
	/// (0.5,0.5,0.5,1) tinted opaque red becomes (0.5,0.25,0.25,1).
	/// </summary>
	public void Tint(Color colorMult)
	{
		Color prevColor				= m_spriteRenderer.color;
		float environmentWhite		= prevColor.r;
		m_spriteRenderer.color		= Color.Lerp(prevColor, new Color(colorMult.r * environmentWhite, colorMult.g * environmentWhite, colorMult.b * environmentWhite, 1), colorMult.a * environmentWhite);
	}
}
