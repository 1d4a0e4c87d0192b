/*
 * Sets up the launcher screen: the resolution and fullscreen options and the Play button. OnInit
 * logs the current and supported resolutions. If the stored options still hold a negative
 * resolution, it adopts the desktop resolution. Changes are only stored in SDataOptions; Play
 * applies them with Screen.SetResolution before activating the home screen.
 */
using UnityEngine;

public class SScreenLauncher : SSingletonScreen<SScreenLauncher>
{
	// Front panel
	public CGuiBitmap m_bmpBack;
	public CGuiBitmap m_bmpLogo;
	public CGuiButton m_btPlay;

	// Options
	public CGuiText m_txtResolution;
	public CGuiDropDownList m_btResolution;
	public CGuiText m_txtFullscreen;
	public CGuiButton m_btFullscreen;

	protected override void OnInit()
	{
		// Check default resolution
		string str = "- Supported screen resolutions:";
		str += "Screen.currentResolution: " + Screen.currentResolution.width + ":" + Screen.currentResolution.height + "\n";
		str += "Screen.width:height: " + Screen.width + ":" + Screen.height + "\n";
		str += "SDataLocal.ResX:Y: " + SSingleton<SDataOptions>.Inst.ResX + ":" + SSingleton<SDataOptions>.Inst.ResY + "\n";
		for (int i = 0; i < Screen.resolutions.Length; i++)
		{
			Resolution r = Screen.resolutions[i];
			str += "- Supported res " + i + " : " + r.width + ":" + r.height + "\n";
		}
		Debug.Log(str);

		// First game launch
		if (SSingleton<SDataOptions>.Inst.ResX < 0 || SSingleton<SDataOptions>.Inst.ResY < 0)
		{
			SSingleton<SDataOptions>.Inst.ResX = Screen.currentResolution.width;
			SSingleton<SDataOptions>.Inst.ResY = Screen.currentResolution.height;
		}
	}

	protected override void OnActivate()
	{
		// Fill resolutions list
		m_btResolution.m_texts.Clear();
		for (int i = 0; i < Screen.resolutions.Length; i++)
		{
			// The dropdown lists Screen.resolutions in reverse order, so its index has to be
			// mapped back when an entry is picked.
			Resolution r = Screen.resolutions[Screen.resolutions.Length - i - 1];
			m_btResolution.m_texts.Add(r.width + "x" + r.height);
		}

		// Init gui
		Refresh();
	}

	protected override void OnUpdate()
	{
		// Play : go to next screen
		if (m_btPlay.IsClicked())
		{
			Deactivate();
			// The stored resolution and fullscreen choice only take effect here.
			Screen.SetResolution(SSingleton<SDataOptions>.Inst.ResX, SSingleton<SDataOptions>.Inst.ResY, SSingleton<SDataOptions>.Inst.FullScreen);
			SScreenHome.Inst.Activate();
		}

		// Options menu
		if (m_btFullscreen.IsClicked())
		{
			SSingleton<SDataOptions>.Inst.FullScreen = !SSingleton<SDataOptions>.Inst.FullScreen;
			Refresh();
		}
		if (m_btResolution.IsClicked())
		{
			// This undoes the reversal. With 5 resolutions, selection 0 maps to index 4, the last
			// array entry, which was shown first.
			int iR = Screen.resolutions.Length - 1 - m_btResolution.m_selection;
			SSingleton<SDataOptions>.Inst.ResX = Screen.resolutions[iR].width;
			SSingleton<SDataOptions>.Inst.ResY = Screen.resolutions[iR].height;
			Refresh();
		}
	}

	private void Refresh()
	{
		// Shows the stored values rather than the screen's current state.
		m_btResolution.m_text = SSingleton<SDataOptions>.Inst.ResX + "x" + SSingleton<SDataOptions>.Inst.ResY;
		m_btFullscreen.SetText(SLoc.GetText(SSingleton<SDataOptions>.Inst.FullScreen ? "COMMON_YES" : "COMMON_NO"));
	}
}
