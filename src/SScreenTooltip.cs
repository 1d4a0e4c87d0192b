using UnityEngine;

/// <summary>
/// Name and description of the hovered item slot, shown beside it inside the screen. The slot asks
/// for it every frame through ShowTooltip; a frame without a request hides it.
/// </summary>
public class SScreenTooltip : SSingletonScreen<SScreenTooltip>
{
	// Positioned by its upper-left corner from the screen's lower-left
	public CGuiPanel m_panel = new CGuiPanel { m_parentAnchor = EAnchor.LowerLeft, m_coordsOrigin = EAnchor.UpperLeft, m_width = 460, m_titleSize = 30 };
	public CGuiText m_txtDesc = new CGuiText { m_parentAnchor = EAnchor.UpperLeft, m_x = 20, m_y = -75, m_coordsOrigin = EAnchor.UpperLeft, m_textSize = 25, m_textAlign = TextAlignment.Left };

	private bool m_isRequested = false;
	private Rect m_slotRect;
	private string m_name;
	private string m_desc;
	private string m_nameShown;
	private string m_descShown;

	public void ShowTooltip(Rect guiRect, string name, string desc)
	{
		m_isRequested = true;
		m_slotRect = guiRect;
		m_name = name;
		m_desc = desc != null ? desc : string.Empty;
	}

	protected override void OnInit()
	{
		m_txtDesc.Init(this, m_panel);
		m_panel.SetVisible(false);
	}

	protected override void OnUpdate()
	{
		m_panel.SetVisible(m_isRequested);
		if (m_isRequested)
		{
			if (m_name != m_nameShown || m_desc != m_descShown)
			{
				m_nameShown = m_name;
				m_descShown = m_desc;
				m_panel.m_title = m_name;
				float height;
				m_txtDesc.m_str.Set(CMesh<CMeshText>.Get(this).WordWrapGuiText(m_panel.m_width - 40, out height, m_desc, m_txtDesc.m_textSize, EAnchor.UpperLeft, FontStyle.Normal, TextAlignment.Left));
				// Title bar, margins and the wrapped text
				m_panel.m_height = 95 + (int)height;
			}

			// Right of the slot, or left of it when that leaves the screen; top at the slot's top,
			// kept inside the screen
			float x = m_slotRect.xMax + 10;
			if (x + m_panel.m_width > G.m_screenGuiSize.x)
				x = m_slotRect.x - 10 - m_panel.m_width;
			float y = Mathf.Clamp(m_slotRect.yMax, m_panel.m_height, G.m_screenGuiSize.y);
			m_panel.SetXY((int)Mathf.Max(0, x), (int)y);
		}
		// A request counts for one frame
		m_isRequested = false;
	}
}
