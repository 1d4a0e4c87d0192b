/*
 * Horizontal slider widget. Each update decides hover and press state and, while the left button
 * is held over it, sets a 0-to-1 value from the mouse x position. It then draws a track sprite and
 * a cursor sprite tinted red when pressed, white when hovered and grey otherwise.
 */
using UnityEngine;
using System;

[System.Serializable]
public class CGuiSlider : CGui
{
	private bool m_isOver = false;
	private bool m_isPressed = false;

	public int m_width = 300;
	public int m_height = 80;
	
	// Slider value from 0 to 1
	private float m_value = 1;

	public CGuiSlider() {}
	public CGuiSlider(SScreen screen, CGui parent, EAnchor parentAnchor = EAnchor.Center, int x = 0, int y = 0, EAnchor coordsOrigin = EAnchor.Center) : base(screen, parent, parentAnchor, x, y, coordsOrigin)
	{
	}

	public void SetValue(float value)
	{
		// Stored as given: only the drag path in OnUpdate clamps to 0..1.
		m_value = value;
	}
	public float GetValue()
	{
		return m_value;
	}
	
	public bool IsPressed()
	{
		return m_isOver && Input.GetMouseButton(0);
	}
	
	// Override methods
	protected override void OnInit()
	{
	}
	protected override void OnUpdate()
	{	
		// Over?
		m_isOver = m_guiRect.Contains(G.m_mouseGuiPos) && m_visible && !m_screen.IsInputLocked() && SSingleton<SDisplay>.Inst.AskForFocus(this,0);

		// Pressed?
		m_isPressed = m_isOver && Input.GetMouseButton(0);

		// Value change?
		if (m_isPressed)
		{
			// Fraction of the width under the mouse: with x=100 and width 300, a mouse at 250
			// gives (250-100)/300 = 0.5, which SMisc.Round with 1 and Clamp01 then finalize.
			m_value = (G.m_mouseGuiPos.x - m_guiRect.x) / m_guiRect.width;
			m_value = Mathf.Clamp01(SMisc.Round(m_value, 1));
		}

		// Drawing mesh
		Color c = GetColorAlphaModified(m_isPressed ? GColors.Enum.Red : m_isOver ? GColors.Enum.White : GColors.Enum.Grey);
		CMesh<CMeshSprite>.Get(this).DrawGui(m_guiRect, G.m_main.m_spriteSlider, c, 0);
		// The 30-wide cursor is centered on the value: at 1 it spans from 15 left to 15 right of
		// the track's right edge.
		Rect r = new Rect((int)(m_guiRect.x + m_value * m_guiRect.width - 15), m_guiRect.y, 30, m_guiRect.height);
		CMesh<CMeshSprite>.Get(this).DrawGui(r, G.m_main.m_spriteSliderCursor, c, 0);
	}
	protected override Vector2 GetGuiSize()
	{
		return new Vector2(m_width, m_height);
	}
}
