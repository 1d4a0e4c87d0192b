using UnityEngine;

/// <summary>
/// Difficulty picker. Each difficulty button gets a localized subtitle beneath its label. Clicking
/// one stores the difficulty, closes this screen and the home screen, and starts a new game. The
/// back button or Escape only closes this screen.
/// </summary>
public class SScreenChooseDifficulty : SSingletonScreen<SScreenChooseDifficulty>
{
	public CGuiBitmap m_bmpBack;

	public CGuiPanel m_btPanel;

	public CGuiButton m_btPeaceful;
	public CGuiButton m_btEasy;
	public CGuiButton m_btNormal;
	public CGuiButton m_btHard;
	public CGuiButton m_btBrutal;

	public CGuiButton m_btBack;

	// Override methods
	protected override void OnInit()
	{
		AddSubtitle(m_btPeaceful, "DIFFICULTY_PEACEFUL_SUB");
		AddSubtitle(m_btEasy, "DIFFICULTY_EASY_SUB");
		AddSubtitle(m_btNormal, "DIFFICULTY_NORMAL_SUB");
		AddSubtitle(m_btHard, "DIFFICULTY_HARD_SUB");
		AddSubtitle(m_btBrutal, "DIFFICULTY_BRUTAL_SUB");
		
		// Subtitles are added before the base init runs.
		base.OnInit();
	}

	protected override void OnUpdate()
	{
		if (m_btPeaceful.IsClicked())
			StartNewGame((int)GPlayerParam.Difficulty.Peaceful);
		if (m_btEasy.IsClicked())
			StartNewGame((int)GPlayerParam.Difficulty.Easy);
		if (m_btNormal.IsClicked())
			StartNewGame((int)GPlayerParam.Difficulty.Normal);
		if (m_btHard.IsClicked())
			StartNewGame((int)GPlayerParam.Difficulty.Hard);
		if (m_btBrutal.IsClicked())
			StartNewGame((int)GPlayerParam.Difficulty.Brutal);

		// Escape?
		if (m_btBack.IsClicked() || SInputs.IsEscapePressedInScreen(this))
		{
			Deactivate();
		}
	}

	// Private methods
	private void AddSubtitle(CGuiButton bt, string strId)
	{
		// Makes room for the subtitle under the button label.
		bt.SetTextOffset(new int2(0, 10));
		CGuiText stNivDesc = new CGuiText(this, bt, EAnchor.Center, 0, -20, EAnchor.Center, string.Empty, 20, GColors.Enum.Blue);
		// Assigned after construction; CGuiText loads the localized string from this id in OnInit
		// and OnActivate, not in its constructor.
		stNivDesc.m_textId = strId;
	}
	
	private void StartNewGame(int difficulty)
	{
		// Stored before the game is started.
		GVars.m_difficulty = difficulty;

		SSingletonScreen<SScreenHome>.Inst.Deactivate();
		Deactivate();
		SSingleton<SGame>.Inst.StartNewGame();
	}
}
