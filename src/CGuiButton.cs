/*
 * Clickable rectangle with a spliced background and an optional label. Each OnUpdate sets a hover
 * flag from the mouse position, input locks and focus, then picks a color from the pressed, hover
 * and idle states. IsClicked reads that hover flag, so it reflects the latest update. The label
 * can come from a localization id at init and on activation, and SetText can shrink its font to
 * fit the button.
 */
using UnityEngine;
using System;

[Serializable]
public class CGuiButton : CGui
{
    /// <summary>
    /// When set, red replaces the state color.
    /// </summary>
    [NonSerialized] public bool m_isHighligted;
    [NonSerialized] public bool m_isCentered = true;
    [NonSerialized] public bool m_hasBackground = true;

    bool m_isOver;
    bool m_isLocked;
    /// <summary>
    /// The font size actually drawn; it starts as m_textSize and SetText may shrink it.
    /// </summary>
    int m_textSizeModified;
    Vector2 m_textPosOffset = Vector2.zero;
    public int m_width = 300;
    public int m_height = 80;
    public string m_textId = string.Empty;
    public int m_textSize = 40;
    public string m_text = string.Empty;

    public CGuiButton() { }
    public CGuiButton(SScreen screen, CGui parent, EAnchor parentAnchor = EAnchor.Center, int x = 0, int y = 0, EAnchor coordsOrigin = EAnchor.Center)
        : base(screen, parent, parentAnchor, x, y, coordsOrigin)
    { }
    public bool IsClicked()
    {
        // True on the frame the left button is released, if the cursor was over the button at the
        // last update.
        return m_isOver && Input.GetMouseButtonUp(0);
    }
    public void SetLocked(bool locked)
    {
        m_isLocked = locked;
    }
    public void SetText(string text, bool autosize = true)
    {
        m_text = text;
        m_textSizeModified = m_textSize;
        // The rect is refreshed first so the fit uses the current size.
        CalculateGuiRect();
        if (autosize)
        {
            // The text must fit the rect less 8 units per side horizontally and 2 vertically, so a
            // 300x80 button leaves 284x76.
            m_textSizeModified = CMesh<CMeshText>.Get(this).GetTextSizeModified(
                m_guiRect.size - new Vector2(2 * 8, 2 * 2), m_text, m_textSize,
                m_isCentered ? EAnchor.Center : EAnchor.CenterLeft,
                FontStyle.Normal, TextAlignment.Center);
        }
    }
    public void SetTextOffset(int2 offset)
    {
        m_textPosOffset = (Vector2)offset;
    }

    protected override void OnInit()
    {
        m_textSizeModified = m_textSize;
        // A localization id takes precedence over m_text.
        if (m_textId != string.Empty)
            m_text = SLoc.GetText(m_textId);
        else if (m_text != string.Empty)
            Debug.Log(m_screen + " " + this + " : [" + m_text + "]\n");
    }
    protected override void OnActivate()
    {
        // Reapplies the localized text and refits its size each time the widget is activated.
        if (m_textId != string.Empty)
            SetText(SLoc.GetText(m_textId));
    }
    protected override void OnUpdate()
    {
        // Because of short-circuiting, focus is requested only after the position, visibility and
        // both lock checks pass.
        m_isOver = m_guiRect.Contains(G.m_mouseGuiPos) && m_visible && !m_screen.IsInputLocked() && !m_isLocked &&
            SSingleton<SDisplay>.Inst.AskForFocus(this);
        bool pressed = m_isOver && Input.GetMouseButton(0);

        Color color = GetColorAlphaModified(pressed ? GColors.Enum.Blue : m_isOver ? GColors.Enum.BlueLight : GColors.Enum.BluePale);
        if (m_isHighligted)
            color = Color.red;
        if (m_isLocked)
            color.a *= 0.5f;

        if (m_hasBackground)
            CMeshSprite.DrawGuiSpliced(m_screen, IsScrolled(), m_guiRect, G.m_main.m_spriteBt, color);

        if (m_text != string.Empty)
        {
            // Left-aligned text is anchored at the rect's left edge, halfway up.
            Vector2 textRectCenter = (m_isCentered ? m_guiRect.center : new Vector2(m_guiRect.x, m_guiRect.y + m_guiRect.height * 0.5f)) + m_textPosOffset;
            CMesh<CMeshText>.Get(this).DrawGui(m_text, textRectCenter, m_textSizeModified,
            m_isCentered ? EAnchor.Center : EAnchor.CenterLeft, color, FontStyle.Normal, TextAlignment.Center);
        }
    }
    protected override Vector2 GetGuiSize()
    {
        return new Vector2(m_width, m_height);
    }
}
