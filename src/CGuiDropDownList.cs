/*
 * Drop-down selector driven by a three-state machine in OnUpdate. A press on the box moves it to
 * Opening, and the release of that press moves it to Opened. The next release anywhere closes it
 * and applies the hovered item, if there is one. While open it holds focus and draws the item list
 * below the box with the sorting order raised, recomputing the hovered index each frame.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class CGuiDropDownList : CGui
{
    enum State
    {
        Closed,
        Opening,
        Opened,
    }
    /// <summary>
    /// Holds a State value, not a bool.
    /// </summary>
    State m_isOpen;
    bool m_isOver;
    bool m_isPressed;
    public int m_width = 300;
    public int m_height = 80;
    public int m_textSize = 40;
    public int m_textListSize = 30;
    public string m_text = string.Empty;
    public List<string> m_texts = new List<string>();
    /// <summary>
    /// -1 means nothing is selected. m_selectionOver is the item under the cursor, or -1 when there
    /// is none.
    /// </summary>
    public int m_selection = -1;
    public int m_selectionOver = -1;

    public CGuiDropDownList() { }
    public CGuiDropDownList(SScreen screen, CGui parent, EAnchor parentAnchor = EAnchor.Center, int x = 0, int y = 0, EAnchor coordsOrigin = EAnchor.Center)
        : base(screen, parent, parentAnchor, x, y, coordsOrigin)
    { }
    public bool IsClicked()
    {
        // Only true while the state is still Opened, so in the release frame it must run before
        // OnUpdate switches to Closed. It then applies the same selection that OnUpdate would.
        bool wasClicked = m_isOpen == State.Opened && m_selectionOver > -1 && Input.GetMouseButtonUp(0);
        if (wasClicked)
        {
            m_selection = m_selectionOver;
            m_text = m_texts[m_selection];
        }
        return wasClicked;
    }

    protected override void OnInit()
    {
        
    }
    protected override void OnActivate()
    {
        
    }
    public override void SetVisible(bool visible, float duration = 0)
    {
        base.SetVisible(visible, duration);
        // Hiding or showing always closes the list.
        m_isOpen = State.Closed;
    }
    protected override void OnUpdate()
    {
        m_isOver = m_guiRect.Contains(G.m_mouseGuiPos) && m_visible && !m_screen.IsInputLocked() && SSingleton<SDisplay>.Inst.AskForFocus(this);
        m_isPressed = m_isOver && Input.GetMouseButton(0);

        if (m_isOpen == State.Closed)
        {
            if (m_isOver && Input.GetMouseButtonDown(0))
            {
                m_isOpen = State.Opening;
                // The hovered index starts as the current selection until the list is first drawn.
                m_selectionOver = m_selection;
            }
        }
        else if (m_isOpen == State.Opening)
        {
            // Waiting for this release keeps the opening click from choosing an item.
            if (Input.GetMouseButtonUp(0))
                m_isOpen = State.Opened;
        }
        else if (m_isOpen == State.Opened)
        {
            if (Input.GetMouseButtonUp(0))
            {
                m_isOpen = State.Closed;
                if (m_selectionOver >= 0)
                {
                    m_selection = m_selectionOver;
                    m_text = m_texts[m_selection];
                }
            }
        }

        if (m_isOpen != State.Closed) // grab focus on everything while open
            SSingleton<SDisplay>.Inst.AskForFocus(this, 2);
        Color color = GetColorAlphaModified(m_isPressed ? GColors.Enum.Blue : m_isOver || (m_isOpen!=State.Closed) ? GColors.Enum.BlueLight : GColors.Enum.BluePale);
        CMeshSprite.DrawGuiSpliced(m_screen, IsScrolled(), m_guiRect, G.m_main.m_spriteDropDownList, color);
        if (m_text != string.Empty)
        {
            CMesh<CMeshText>.Get(this).DrawGui(m_text, m_guiRect.center, m_textSize, EAnchor.Center, color, FontStyle.Normal, TextAlignment.Center);
        }

        if (m_isOpen != State.Closed)
        {
            // Raised so the list draws over other widgets, then lowered by the same amount
            // afterwards so later drawing is unaffected.
            SDisplay.m_sortingOrder += 1000;

            m_selectionOver = -1;
            // The background spans all items below the box. With the box bottom at y 100,
            // m_textListSize 30 and three items, it fills 10 to 100.
            CMeshSprite.DrawGuiSpliced(m_screen, IsScrolled(), new Rect(m_guiRect.x, m_guiRect.y - m_texts.Count*m_textListSize, m_guiRect.width, m_texts.Count * m_textListSize),
                G.m_main.m_spriteDropDownListBottom, GColors.Get(GColors.Enum.BlueLight));
            for (int a = 0; a < m_texts.Count; a++)
            {
                color = GColors.Get(GColors.Enum.BlueLight);
                // Item a is one row tall and starts a+1 rows below the box bottom; in that
                // example, item 0 spans 70 to 100.
                Rect textRect = new Rect(m_guiRect.x, m_guiRect.y - (a + 1)*m_textListSize, m_guiRect.width, m_textListSize);
                if (textRect.Contains(G.m_mouseGuiPos))
                {
                    m_selectionOver = a;
                    color = Color.white;
                    CMeshSprite.DrawGuiSpliced(m_screen, IsScrolled(), textRect,
                        G.m_main.m_spriteDropDownListBottom,
                        color);
                }
                // The same row center, measured from the box center. With a box height of 80 the
                // center sits at 140, so item 0 is at 140 - (15 + 40) = 85.
                Vector2 textRectCenter = m_guiRect.center - Vector2.up * ((a + 0.5f) * m_textListSize + 0.5f * m_guiRect.height);
                CMesh<CMeshText>.Get(this).DrawGui(m_texts[a], textRectCenter, m_textListSize, EAnchor.Center, color, FontStyle.Normal, TextAlignment.Center);
            }

            SDisplay.m_sortingOrder -= 1000;
        }
    }
    protected override Vector2 GetGuiSize()
    {
        return new Vector2(m_width, m_height);
    }
}
