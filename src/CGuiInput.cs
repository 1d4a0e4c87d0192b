/*
 * Single-line text field drawn through Unity's immediate-mode GUI. Each OnUpdate adds OnGui to
 * SMain's m_onGuiCallbacks and records that frame's keyboard string. OnGui maps the gui rect to
 * pixels and edits m_text.
 */
using System;
using UnityEngine;

[Serializable]
public class CGuiInput : CGui
{
    bool m_isOver;
    public int m_width = 300;
    public int m_height = 80;
    public string m_text = string.Empty;
    public int m_textSize = 40;

    string m_lastInputStr = string.Empty;

    public CGuiInput() { }
    public CGuiInput(SScreen screen, CGui parent, EAnchor parentAnchor = EAnchor.Center, int x = 0, int y = 0, EAnchor coordsOrigin = EAnchor.Center)
        : base(screen, parent, parentAnchor, x, y, coordsOrigin)
    { }
    public string GetInputStr()
    {
        return m_lastInputStr;
    }
    public bool IsInputEnter()
    {
        // True only when the frame's input is exactly one carriage return and nothing else.
        return m_lastInputStr == "\r";
    }
    protected override void OnInit()
    {

    }
    protected override void OnUpdate()
    {
        m_isOver = m_guiRect.Contains(G.m_mouseGuiPos) && m_visible && !m_screen.IsInputLocked();
        if (m_isOver)
            SSingleton<SDisplay>.Inst.AskForFocus(this);

        SSingletonMono<SMain>.Inst.m_onGuiCallbacks.Add(OnGui);
        m_lastInputStr = Input.inputString;
    }
    protected void OnGui()
    {
        float guiScale = G.m_guiToScreen;
        // IMGUI measures y from the top, so the gui rect's top is flipped. With scale 2 and yMax
        // 180, the field starts at Screen.height - 360 from the top.
        Rect rect = new Rect(m_guiRect.x * guiScale, Screen.height - m_guiRect.yMax * guiScale, m_guiRect.width * guiScale, m_guiRect.height * guiScale);
        GUI.skin.textField.fontSize = (int)(m_textSize * G.m_guiToScreen);
        GUI.SetNextControlName("Input");
        m_text = GUI.TextField(rect, m_text);
        // Naming the control and focusing it each call keeps keyboard input going to this field.
        GUI.FocusControl("Input");
    }
    protected override Vector2 GetGuiSize()
    {
        return new Vector2(m_width, m_height);
    }
}
