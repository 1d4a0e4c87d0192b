/*
 * Draws one sprite in the node's rect, tinted with a fade-aware color and rotated by m_angle. The
 * rect size is the sprite's pixel rect times a per-axis scale.
 */
using System;
using UnityEngine;

[Serializable]
public class CGuiBitmap : CGui
{
    public Sprite m_sprite;
    /// <summary>
    /// Stored in radians and converted to degrees when drawn.
    /// </summary>
    public float m_angle;
    public Vector2 m_scale = Vector2.one;

    private Color m_color = Color.white;

    public CGuiBitmap() { }
    public CGuiBitmap(SScreen screen, CGui parent, EAnchor parentAnchor = EAnchor.Center, int x = 0, int y = 0, EAnchor coordsOrigin = EAnchor.Center)
        : base(screen, parent, parentAnchor, x, y, coordsOrigin)
    { }
    public void SetColor(Color c)
    {
        m_color = c;
    }
    protected override void OnUpdate()
    {
        // With no sprite, nothing is drawn and the size is zero.
        if (m_sprite != null)
        {
            Color color = GetColorAlphaModified(m_color);
            CMesh<CMeshSprite>.Get(this).DrawGui(m_guiRect, m_sprite, color, m_angle * Mathf.Rad2Deg);
        }
    }
    protected override Vector2 GetGuiSize()
    {
        // Example: a 64x32 sprite with scale (2, 0.5) gives a 128x16 rect.
        return m_sprite == null ? Vector2.zero : new Vector2(m_sprite.rect.width * m_scale.x, m_sprite.rect.height * m_scale.y);
    }
}
