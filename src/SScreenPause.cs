using UnityEngine;

/// <summary>
/// In-game menu, opened by Escape or the HUD's menu button. The game is paused while it is open.
/// </summary>
public class SScreenPause : SSingletonScreen<SScreenPause>
{
	public CGuiPanel m_btPanel = new CGuiPanel { m_width = 500, m_height = 640, m_textId = "PAUSE_TITLE" };
	public CGuiButton m_btResume = new CGuiButton { m_y = 170, m_textId = "PAUSE_RESUME" };
	public CGuiButton m_btSave = new CGuiButton { m_y = 70, m_textId = "PAUSE_SAVE" };
	public CGuiButton m_btLoad = new CGuiButton { m_y = -30, m_textId = "PAUSE_LOAD" };
	public CGuiButton m_btHelp = new CGuiButton { m_y = -130, m_textId = "PAUSE_HELP" };
	public CGuiButton m_btQuit = new CGuiButton { m_y = -230, m_textId = "PAUSE_QUIT" };

	protected override void OnActivate()
	{
		G.m_isPaused = true;
		m_btLoad.SetLocked(SSingleton<SDataSave>.Inst.GetFilesByDate("*.save").Length == 0);
		base.OnActivate();
	}

	protected override void OnDeactivate()
	{
		// The help page opened from here keeps the game paused until it closes
		if (!SSingletonScreen<SScreenHelp>.Inst.IsActive(true))
			G.m_isPaused = false;
		base.OnDeactivate();
	}

	protected override void OnUpdate()
	{
		// Out of a game (a failed load) there is nothing left to pause. IsActive keeps Deactivate
		// from running again while fading out.
		if (IsActive(false) && !SGame.Playing && !SSingletonScreen<SScreenLoading>.Inst.IsActive(false))
		{
			Deactivate();
			return;
		}
		if (IsInputLocked())
			return;

		if (m_btResume.IsClicked() || SInputs.IsEscapePressedInScreen(this))
		{
			Deactivate();
		}
		else if (m_btSave.IsClicked())
		{
			SSingletonScreen<SScreenSave>.Inst.Open(true);
		}
		else if (m_btLoad.IsClicked())
		{
			SSingletonScreen<SScreenSave>.Inst.Open(false);
		}
		else if (m_btHelp.IsClicked())
		{
			SSingletonScreen<SScreenHelp>.Inst.Activate();
		}
		else if (m_btQuit.IsClicked())
		{
			Deactivate();
			SSingleton<SGame>.Inst.QuitGame();
			SSingletonScreen<SScreenHome>.Inst.Activate(false);
		}
	}
}
