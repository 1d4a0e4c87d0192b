/*
 * Inventory-style slot that shows a stack's icon and count, plus optional shortcut and extra
 * number texts, all built as child nodes. OnUpdate shows a tooltip on hover, tracks how long the
 * slot is pressed and draws the background. IsClicked turns a release or a long hold into clicks.
 * Custom tooltip strings and back sprites override the stack's defaults.
 */
using System;
using UnityEngine;

[Serializable]
public class CGuiItem : CGui
{
    public bool m_isBackVisible = true;
    public bool m_setFocus = true;
    public bool m_isLocked;
    public bool m_isHL;
    [NonSerialized]
    public float m_size = 68f;
    public CStack m_stack;
    [NonSerialized]
    public string m_tooltipCustomName;
    [NonSerialized]
    public string m_tooltipCustomDesc;
    [NonSerialized]
    public Sprite m_backCustomSprite;
    [NonSerialized]
    public Sprite m_backHLCustomSprite;
    public CGuiBitmapTile m_bmpItem;
    public CGuiText m_txtNb;
    public CGuiText m_txtShortcut;
    public CGuiBitmap m_bmpAdditionnal;
    public CGuiText m_txtAdditionnal;

    bool m_isOver;
    bool m_isPressed;
    float m_pressDuration;
    float m_lastClickTime;
    bool m_hideTooltip;

    public CGuiItem() { }
    public CGuiItem(SScreen screen, CGui parent, EAnchor parentAnchor = EAnchor.Center, int x = 0, int y = 0, EAnchor coordsOrigin = EAnchor.Center)
        : base(screen, parent, parentAnchor, x, y, coordsOrigin)
    {
        // The icon at 0.55 scale and the count text 22 units below center are created up front;
        // the extra bitmap starts hidden.
        m_bmpItem = new CGuiBitmapTile(screen, this);
        m_bmpItem.m_scale = 0.55f;
        m_txtNb = new CGuiText(screen, this, y: -22, txt: string.Empty, textSize: 25, c: GColors.Enum.Blue, shadow: true);
        m_bmpAdditionnal = new CGuiBitmap(m_screen, this);
        m_bmpAdditionnal.SetVisible(false);
    }
    public void SetShortcut(int value = -1)
    {
        // Created on first use at the upper-right corner; a negative value hides it.
        if (m_txtShortcut == null)
            m_txtShortcut = new CGuiText(m_screen, this, EAnchor.UpperRight, -6, 0, EAnchor.UpperRight, string.Empty, 25f, GColors.Enum.Blue, true);

        m_txtShortcut.SetVisible(value >= 0);
        // The string is rewritten only when m_str.IsModified returns true for the value.
        if (value >= 0 && m_txtShortcut.m_str.IsModified(value))
            m_txtShortcut.m_str.Set(value.ToString());
    }
    public void SetTxtAdditionnal(int value = -1, int x = 0, int y = 0)
    {
        if (m_txtAdditionnal == null)
            m_txtAdditionnal = new CGuiText(m_screen, this, x: x, y: y, textSize: 30, c: GColors.Enum.Gray170, shadow: true);

        m_txtAdditionnal.SetVisible(value >= 0);
        if (value >= 0 && m_txtAdditionnal.m_str.IsModified(value))
            m_txtAdditionnal.m_str.Set(value.ToString());
    }
    public void HideTooltip()
    {
        // Suppresses the tooltip; nothing in this class clears the flag again.
        m_hideTooltip = true;
    }
    public bool IsClicked(bool loop = true)
    {
        // && binds tighter than ||, so this means a release over the slot, or, with loop, a hold
        // longer than 0.5 s with more than 0.1 s since the last click. If called every frame
        // during a hold, it repeats about ten times a second after the first half second.
        bool clicked = m_isOver && Input.GetMouseButtonUp(0) || (loop && m_pressDuration > 0.5f && G.m_timeReal > m_lastClickTime + 0.1f);
        if (clicked)
            m_lastClickTime = G.m_timeReal;
        return clicked;
    }
    public void SetStack(CStack stack, bool setVisible = true, bool setNbVisible = true)
    {
        m_stack = stack;
        // The icon shows only for a stack that has an item. The count also needs an m_nb other
        // than 1 and setNbVisible.
        m_bmpItem.SetVisible(stack != null && stack.m_item != null);
        m_txtNb.SetVisible(stack != null && stack.m_item != null && stack.m_nb != 1 && setNbVisible);
        // Checked after SetVisible with zero duration, so inside this block both the stack and its
        // item are non-null.
        if (m_bmpItem.IsVisible())
        {
            m_bmpItem.m_tile = stack.m_item.m_tileIcon;
            if (stack.m_nb != 1 && m_txtNb.m_str.IsModified(stack.m_nb))
                m_txtNb.m_str.Set("x", stack.m_nb);
        }
        // Sets this slot's own visibility, separately from its children's.
        SetVisible(setVisible);
    }

    protected override void OnInit()
    {
        
    }
    protected override void OnUpdate()
    {
        bool overAndVisible = m_guiRect.Contains(G.m_mouseGuiPos) && m_visible && !m_screen.IsInputLocked();
        // Hovering shows a tooltip when the slot holds an item or has a custom name. Custom name
        // and description take precedence, and with no item the custom description is used even if
        // it is null.
        if (overAndVisible && !m_hideTooltip && (m_stack != null && m_stack.m_item != null || m_tooltipCustomName != null))
            SSingletonScreen<SScreenTooltip>.Inst.ShowTooltip(GetRect(), m_tooltipCustomName != null ? m_tooltipCustomName : m_stack.m_item.Name,
                m_tooltipCustomDesc != null || m_stack == null || m_stack.m_item == null ? m_tooltipCustomDesc : m_stack.m_item.Desc);
        // Locked slots still show tooltips but never count as hovered. With m_setFocus off, focus
        // is not requested.
        m_isOver = overAndVisible && !m_isLocked && (!m_setFocus || SSingleton<SDisplay>.Inst.AskForFocus(this));

        m_isPressed = m_isOver && Input.GetMouseButton(0);
        if (m_isPressed)
        {
            // The duration builds up while the slot is held and resets on any frame it is not
            // pressed, so a repeat never carries over between presses.
            m_pressDuration += G.m_deltaTimeReal;
        }
        else
        {
            m_pressDuration = 0;
        }
        if (m_isBackVisible)
        {
            // A pressed slot is drawn plain white instead of the hover colors.
            Color itemColor = m_isPressed ? Color.white : GColors.Get(m_isOver ? GColors.Enum.BlueLight : GColors.Enum.BluePale);
            CMesh<CMeshSprite>.Get(this).DrawGui(m_guiRect, m_backCustomSprite != null ? m_backCustomSprite : SSingletonMono<SMain>.Inst.m_spriteItem, GetColorAlphaModified(itemColor), 0);
            if (m_isHL)
                CMesh<CMeshSprite>.Get(this).DrawGui(m_guiRect, m_backHLCustomSprite != null ? m_backHLCustomSprite : SSingletonMono<SMain>.Inst.m_spriteItemHL, GetColorAlphaModified(Color.white), 0);
        }
            
    }
    protected override Vector2 GetGuiSize()
    {
        return Vector2.one * m_size;
    }
}
