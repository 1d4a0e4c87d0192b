/*
 * Draws the first sprite of a tile in the node's rect, tinted with a fade-aware color. The size
 * comes from that sprite and a uniform scale.
 */
using UnityEngine;
using System;

[Serializable]
public class CGuiBitmapTile : CGui
{
    public CTile m_tile;
    public float m_scale = 1f;
    public Color m_color = Color.white;

    public CGuiBitmapTile() { }
    public CGuiBitmapTile(SScreen screen, CGui parent,
        EAnchor parentAnchor = EAnchor.Center, int x = 0, int y = 0, EAnchor coordsOrigin = EAnchor.Center, CTile tile = null)
        : base(screen, parent, parentAnchor, x, y, coordsOrigin)
    {
        m_tile = tile;
    }
    protected override void OnUpdate()
    {
        // Only index 0 of m_sprites is drawn, and always without rotation.
        if (m_tile != null && m_tile.m_sprites != null)
        {
            Color color = GetColorAlphaModified(m_color);
            CMesh<CMeshSprite>.Get(this).DrawGui(m_guiRect, m_tile.m_sprites[0].Sprite, color, 0f);
        }
    }
    protected override Vector2 GetGuiSize()
    {
        // Example: a 100x100 sprite with m_scale 0.55 gives a 55x55 rect.
        return m_tile == null ? Vector2.zero : m_tile.m_sprites[0].Sprite.rect.size * m_scale;
    }
}
