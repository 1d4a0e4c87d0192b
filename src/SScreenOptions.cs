using UnityEngine;

/// <summary>
/// Options from the main menu: language, sound and its volume, resolution and fullscreen, and the
/// way to the controls. Each change is stored in SDataOptions at once.
/// </summary>
public class SScreenOptions : SSingletonScreen<SScreenOptions>
{
	public CGuiPanel m_btPanel = new CGuiPanel { m_width = 1100, m_height = 900, m_textId = "OPTIONS_TITLE" };

	// Labels on the left, their widgets on the right
	public CGuiText m_txtLanguage = new CGuiText { m_x = -470, m_y = 260, m_coordsOrigin = EAnchor.MiddleLeft, m_textColor = GColors.Enum.Blue, m_textId = "OPTIONS_LANGUAGE" };
	public CGuiText m_txtSound = new CGuiText { m_x = -470, m_y = 160, m_coordsOrigin = EAnchor.MiddleLeft, m_textColor = GColors.Enum.Blue, m_textId = "OPTIONS_SOUND" };
	public CGuiText m_txtVolume = new CGuiText { m_x = -470, m_y = 60, m_coordsOrigin = EAnchor.MiddleLeft, m_textColor = GColors.Enum.Blue, m_textId = "OPTIONS_VOLUME" };
	public CGuiText m_txtResolution = new CGuiText { m_x = -470, m_y = -40, m_coordsOrigin = EAnchor.MiddleLeft, m_textColor = GColors.Enum.Blue, m_textId = "OPTIONS_RESOLUTION" };
	public CGuiText m_txtFullscreen = new CGuiText { m_x = -470, m_y = -140, m_coordsOrigin = EAnchor.MiddleLeft, m_textColor = GColors.Enum.Blue, m_textId = "OPTIONS_FULLSCREEN" };
	public CGuiButton m_btSound = new CGuiButton { m_x = 220, m_y = 160 };
	public CGuiSlider m_sliderVolume = new CGuiSlider { m_x = 220, m_y = 60, m_width = 500, m_height = 60 };
	public CGuiButton m_btFullscreen = new CGuiButton { m_x = 220, m_y = -140 };
	public CGuiButton m_btControls = new CGuiButton { m_y = -260, m_width = 400, m_textId = "OPTIONS_CONTROLS" };
	public CGuiButton m_btBack = new CGuiButton { m_y = -370, m_textId = "COMMON_BACK" };
	// The lists come last so they open above the other widgets
	public CGuiDropDownList m_btResolution = new CGuiDropDownList { m_x = 220, m_y = -40, m_width = 500 };
	public CGuiDropDownList m_btLanguage = new CGuiDropDownList { m_x = 220, m_y = 260, m_width = 500 };

	protected override void OnActivate()
	{
		// Display names are the odd entries of the code / name pairs
		m_btLanguage.m_texts.Clear();
		for (int i = 1; i < SLoc.m_supportedLanguageNames.Length; i += 2)
			m_btLanguage.m_texts.Add(SLoc.m_supportedLanguageNames[i]);

		// Shown in reverse order of Screen.resolutions, as the launcher does
		m_btResolution.m_texts.Clear();
		for (int i = Screen.resolutions.Length - 1; i >= 0; i--)
			m_btResolution.m_texts.Add(Screen.resolutions[i].width + "x" + Screen.resolutions[i].height);

		m_sliderVolume.SetValue(SSingleton<SDataOptions>.Inst.SoundVolume);
		// Collapses a list left open when the screen was closed
		m_btLanguage.SetVisible(true);
		m_btResolution.SetVisible(true);
		Refresh();
		base.OnActivate();
	}

	protected override void OnDeactivate()
	{
		PlayerPrefs.Save();
		base.OnDeactivate();
	}

	protected override void OnUpdate()
	{
		if (IsInputLocked())
			return;
		SDataOptions options = SSingleton<SDataOptions>.Inst;

		if (m_btLanguage.IsClicked())
		{
			SDataOptions.LanguageSelectedInGame = SLoc.m_supportedLanguageNames[m_btLanguage.m_selection * 2];
			SLoc.ReloadLanguage();
			SSingleton<SItems>.Inst.ReprocessStrings();
			// Reactivates this screen too, which refreshes it
			SScreen.ReactivateAll();
		}
		if (m_btSound.IsClicked())
		{
			options.Sound = !options.Sound;
			Refresh();
		}
		if (m_sliderVolume.GetValue() != options.SoundVolume)
		{
			options.SoundVolume = m_sliderVolume.GetValue();
		}
		if (m_btResolution.IsClicked())
		{
			Resolution r = Screen.resolutions[Screen.resolutions.Length - 1 - m_btResolution.m_selection];
			options.ResX = r.width;
			options.ResY = r.height;
			Screen.SetResolution(options.ResX, options.ResY, options.FullScreen);
			Refresh();
		}
		if (m_btFullscreen.IsClicked())
		{
			options.FullScreen = !options.FullScreen;
			Screen.SetResolution(options.ResX, options.ResY, options.FullScreen);
			Refresh();
		}

		if (m_btControls.IsClicked())
		{
			// The controls screen closes back to the main menu
			Deactivate();
			SSingletonScreen<SScreenControls>.Inst.Activate();
		}
		else if (m_btBack.IsClicked() || SInputs.IsEscapePressedInScreen(this))
		{
			Deactivate();
		}
	}

	private void Refresh()
	{
		SDataOptions options = SSingleton<SDataOptions>.Inst;
		string language = SLoc.GetLanguage();
		for (int i = 0; i + 1 < SLoc.m_supportedLanguageNames.Length; i += 2)
		{
			if (SLoc.m_supportedLanguageNames[i] == language)
				m_btLanguage.m_text = SLoc.m_supportedLanguageNames[i + 1];
		}
		m_btSound.SetText(SLoc.GetText(options.Sound ? "COMMON_YES" : "COMMON_NO"));
		m_btResolution.m_text = options.ResX + "x" + options.ResY;
		m_btFullscreen.SetText(SLoc.GetText(options.FullScreen ? "COMMON_YES" : "COMMON_NO"));
	}
}
