/*
 * Updates the loading text, either from a raw string or from the localized LOADING format filled
 * with a percent and an optional localized step text.
 */
using UnityEngine;

public class SScreenLoading : SSingletonScreen<SScreenLoading>
{
	// Front panel
	public CGuiBitmap m_bmpBack;
	public CGuiPanel m_btPanel;
	public CGuiText m_txtLoading;

	public void Refresh(string text)
	{
		m_txtLoading.m_str.Set(text);
	}

	public void Refresh(int percent, string textId = null)
	{
		m_txtLoading.m_str.Set(
			SLoc.GetText("LOADING",
			false,
			percent,
			textId != null ? SLoc.GetText(textId) : string.Empty));
	}
}
