/*
 * Text label widget that draws a CString at the center of its rect, optionally with a black drop
 * shadow. When m_textId is set, it replaces the text with the localized string on init and again
 * on each activation, so a language change shows up after reactivation. SetText can word-wrap to
 * m_wordWrapWidth before storing.
 */
using UnityEngine;
using System;

[System.Serializable]
public class CGuiText : CGui 
{
	public bool m_shadow = false;
	public bool m_isRichText = false;

	public string m_textId = string.Empty;
	public float m_textSize = 40;
	public GColors.Enum m_textColor = GColors.Enum.White;
	public TextAlignment m_textAlign = TextAlignment.Center;
	/// <summary>
	/// Zero or negative leaves word wrapping off; the default -1 disables it.
	/// </summary>
	public float m_wordWrapWidth = -1;
	public CString m_str = new CString();

	public CGuiText() {}
	public CGuiText(SScreen screen, CGui parent, EAnchor parentAnchor = EAnchor.Center, int x = 0, int y = 0, EAnchor coordsOrigin = EAnchor.Center, string txt = "", float textSize = 20, GColors.Enum c = GColors.Enum.White, bool shadow = false) : base(screen, parent, parentAnchor, x, y, coordsOrigin)
	{
		m_str.Set(txt);	
		m_textSize = textSize;
		m_textColor = c;
		m_shadow = shadow;
	}

	// Fonctions públiques
	internal void SetText(string text)
	{
		float height = 0;
		if (m_wordWrapWidth > 0)
			text = CMesh<CMeshText>.Get(this).WordWrapGuiText(m_wordWrapWidth, out height, text, m_textSize, m_coordsOrigin, (int)FontStyle.Normal, TextAlignment.Center);

		m_str.Set(text);
	}

	// Override methods
	protected override void OnInit()
	{
		// A non-empty id overrides any text passed to the constructor.
		if (m_textId != string.Empty)
		{	
			m_str.Set(SLoc.GetText(m_textId));
		}

		base.OnInit();
	}

	protected override void OnActivate()
	{
		if (m_textId != string.Empty)
		{	
			m_str.Set(SLoc.GetText(m_textId));
		}
	}

	// Update et interface
	protected override void OnUpdate() 
	{	
		// Display
		if (!m_str.IsEmpty())
		{
			// The shadow is drawn first, one unit right and one down in GUI coordinates, so the
			// main text drawn next sits on top of it.
			if (m_shadow) 
			{
				Color cr = GetColorAlphaModified(Color.black);
				CMesh<CMeshText>.Get(this).DrawGui(m_str.Str, m_guiRect.center + new Vector2(1,-1), m_textSize, m_coordsOrigin, cr, (int)FontStyle.Normal, m_textAlign, m_isRichText);
			}
			Color c = GetColorAlphaModified(m_textColor);
			CMesh<CMeshText>.Get(this).DrawGui(m_str.Str, m_guiRect.center, m_textSize, m_coordsOrigin, c, (int)FontStyle.Normal, m_textAlign, m_isRichText);
		}
	}
	/// <summary>
	/// Zero size: drawing relies only on m_guiRect.center and the text's own extent.
	/// </summary>
	protected override Vector2 GetGuiSize()
	{
		return Vector2.zero;
	}
}
