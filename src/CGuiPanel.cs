/*
 * Rectangular panel drawn as a spliced sprite, with an optional title bar along its top edge and
 * an optional highlight overlay drawn last. When a localization id is set, it supplies the title
 * at init and on each activation, overriding m_title.
 */
using UnityEngine;
using System;

[Serializable]
public class CGuiPanel : CGui
{
    public bool m_isHL;
    public int m_width = 100;
    public int m_height = 100;
    public string m_textId = string.Empty;
    public int m_titleSize = 40;
    public string m_title = string.Empty;

    public CGuiPanel() { }
    public CGuiPanel(SScreen screen, CGui parent, EAnchor parentAnchor = EAnchor.Center, int x = 0, int y = 0, EAnchor coordsOrigin = EAnchor.Center)
        : base(screen, parent, parentAnchor, x, y, coordsOrigin)
    { }
    protected override void OnInit()
    {
        if (m_textId != string.Empty)
            m_title = SLoc.GetText(m_textId);
        else if (m_title != string.Empty)
            Debug.Log(m_screen + " " + this + " : [" + m_title + "]\n");
    }
    protected override void OnActivate()
    {
        if (m_textId != string.Empty)
            m_title = SLoc.GetText(m_textId);
    }
    protected override void OnUpdate()
    {
        // panel
        Color color = GetColorAlphaModified(GColors.Enum.Blue);
        CMeshSprite.DrawGuiSpliced(m_screen, IsScrolled(), m_guiRect, G.m_main.m_spritePanel, color);
        if (m_title != string.Empty)
        {
            // The title bar is 60 units tall and sits 1 unit below the top edge, so a panel from y
            // 0 to 400 gets a bar from 339 to 399.
            Rect titleRect = new Rect(m_guiRect.x, m_guiRect.yMax - 61f, m_guiRect.width, 60f);
            CMeshSprite.DrawGuiSpliced(m_screen, IsScrolled(), titleRect, G.m_main.m_spritePanel, color);
            CMesh<CMeshText>.Get(this).DrawGui(m_title, titleRect.center, m_titleSize, 
                EAnchor.Center, GetColorAlphaModified(GColors.Enum.Blue), FontStyle.Normal, TextAlignment.Center);
        }
        // Drawn after the panel and title so the highlight lies on top.
        if (m_isHL)
        {
            CMeshSprite.DrawGuiSpliced(m_screen, IsScrolled(), m_guiRect, G.m_main.m_spritePanelHL, GetColorAlphaModified(Color.white));
        }
    }
    protected override Vector2 GetGuiSize()
    {
        return new Vector2(m_width, m_height);
    }
}
