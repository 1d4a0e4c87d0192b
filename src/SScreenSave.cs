using System;
using System.IO;
using UnityEngine;

/// <summary>
/// The saves, newest first, with their dates, a page at a time. A line loads its save, or in save
/// mode (in game) gives its name to the input to overwrite it; the typed name saves the game.
/// Each line can delete its save after a confirmation.
/// </summary>
public class SScreenSave : SSingletonScreen<SScreenSave>
{
	// A line of the list: the save's name and date, and its delete button
	private class CGuiSaveLine
	{
		public CGuiButton m_bt;
		public CGuiText m_txtDate;
		public CGuiButton m_btDelete;
	}

	public const int LinesNb = 7;

	public CGuiPanel m_btPanel = new CGuiPanel { m_width = 1200, m_height = 960 };
	public CGuiText m_txtEmpty = new CGuiText { m_y = 100, m_textSize = 30, m_textColor = GColors.Enum.BlueLight, m_textId = "SAVE_NONE" };
	public CGuiButton m_btPrevious = new CGuiButton { m_x = -80, m_y = -250, m_width = 120, m_height = 60, m_textId = "SAVE_PREVIOUS" };
	public CGuiButton m_btNext = new CGuiButton { m_x = 80, m_y = -250, m_width = 120, m_height = 60, m_textId = "SAVE_NEXT" };
	public CGuiInput m_input = new CGuiInput { m_x = -170, m_y = -340, m_width = 700, m_height = 70, m_textSize = 30 };
	public CGuiButton m_btSave = new CGuiButton { m_x = 370, m_y = -340, m_height = 70, m_textId = "SAVE_SAVE" };
	public CGuiButton m_btBack = new CGuiButton { m_y = -430, m_textId = "COMMON_BACK" };

	private CGuiSaveLine[] m_lines;
	private FileInfo[] m_files = new FileInfo[0];
	private int m_page = 0;
	private bool m_isSaveMode = false;
	private FileInfo m_fileToDelete;

	/// <summary>
	/// Without saveMode only loading and deleting are offered.
	/// </summary>
	public void Open(bool saveMode = false)
	{
		m_isSaveMode = saveMode;
		m_page = 0;
		m_btPanel.m_textId = saveMode ? "SAVE_TITLE_SAVE" : "SAVE_TITLE_LOAD";
		m_input.m_text = saveMode ? DateTime.Now.ToString("yyyy-MM-dd HH-mm") : string.Empty;
		Activate();
	}

	protected override void OnInit()
	{
		m_lines = new CGuiSaveLine[LinesNb];
		for (int i = 0; i < LinesNb; i++)
		{
			CGuiSaveLine l = m_lines[i] = new CGuiSaveLine();
			l.m_bt = new CGuiButton(this, m_guiRoot, EAnchor.Center, -50, 320 - i * 80, EAnchor.Center);
			l.m_bt.m_width = 1000;
			l.m_bt.m_height = 70;
			l.m_bt.m_textSize = 30;
			l.m_bt.m_isCentered = false;
			l.m_bt.SetTextOffset(new int2(20, 0));
			l.m_txtDate = new CGuiText(this, l.m_bt, EAnchor.MiddleRight, -20, 0, EAnchor.MiddleRight, string.Empty, 25, GColors.Enum.Blue);
			// Right of the line, so it never overlaps it
			l.m_btDelete = new CGuiButton(this, l.m_bt, EAnchor.MiddleRight, 50, 0, EAnchor.Center);
			l.m_btDelete.m_width = 70;
			l.m_btDelete.m_height = 70;
			l.m_btDelete.m_textSize = 30;
			l.m_btDelete.m_textId = "SAVE_DELETE";
		}
	}

	protected override void OnActivate()
	{
		Refresh();
		base.OnActivate();
	}

	protected override void OnUpdate()
	{
		// Saving needs a game; a game quit by any path closes the save mode
		if (m_isSaveMode && IsActive(false) && !SGame.Playing)
		{
			Deactivate();
			return;
		}
		// Nothing more once a load has started; SGame closes this screen when it succeeds
		if (IsInputLocked() || SSingletonScreen<SScreenLoading>.Inst.IsActive(false))
			return;

		for (int i = 0; i < LinesNb; i++)
		{
			CGuiSaveLine l = m_lines[i];
			if (!l.m_bt.IsVisible())
				continue;
			FileInfo file = m_files[m_page * LinesNb + i];
			string name = Path.GetFileNameWithoutExtension(file.Name);
			if (l.m_bt.IsClicked())
			{
				if (m_isSaveMode)
					m_input.m_text = name;
				else
					SSingleton<SGame>.Inst.LoadGame(name);
			}
			else if (l.m_btDelete.IsClicked())
			{
				m_fileToDelete = file;
				SSingletonScreen<SScreenPopup>.Inst.Show(OnDeleteAnswer, "SAVE_DELETE_CONFIRM", "COMMON_YES", "COMMON_NO", false, name);
			}
		}

		if (m_btPrevious.IsVisible() && m_btPrevious.IsClicked())
		{
			m_page--;
			Refresh();
		}
		if (m_btNext.IsVisible() && m_btNext.IsClicked())
		{
			m_page++;
			Refresh();
		}

		if (m_isSaveMode)
		{
			string name = m_input.m_text;
			m_btSave.SetLocked(name == string.Empty);
			// SaveGame closes this screen and the pause
			if (name != string.Empty && (m_btSave.IsClicked() || m_input.IsInputEnter()) && SSingleton<SGame>.Inst.CheckSave())
				SSingleton<SGame>.Inst.SaveGame(name);
			// The input draws only its text, through the immediate-mode GUI
			if (SSingletonMono<SMain>.Inst.m_spriteInput != null)
				CMeshSprite.DrawGuiSpliced(this, false, m_input.GetRect(), SSingletonMono<SMain>.Inst.m_spriteInput, GetColorAlphaModified(Color.white));
		}

		if (m_btBack.IsClicked() || SInputs.IsEscapePressedInScreen(this))
		{
			Deactivate();
		}
	}

	private void Refresh()
	{
		m_files = SSingleton<SDataSave>.Inst.GetFilesByDate("*.save");
		Array.Reverse(m_files);
		int pagesNb = Mathf.Max(1, Mathf.CeilToInt((float)m_files.Length / LinesNb));
		m_page = Mathf.Clamp(m_page, 0, pagesNb - 1);

		for (int i = 0; i < LinesNb; i++)
		{
			CGuiSaveLine l = m_lines[i];
			int iFile = m_page * LinesNb + i;
			l.m_bt.SetVisible(iFile < m_files.Length);
			if (iFile < m_files.Length)
			{
				l.m_bt.SetText(Path.GetFileNameWithoutExtension(m_files[iFile].Name));
				l.m_txtDate.m_str.Set(m_files[iFile].LastWriteTime.ToString("yyyy-MM-dd HH:mm"));
			}
		}
		m_txtEmpty.SetVisible(m_files.Length == 0);
		m_btPrevious.SetVisible(pagesNb > 1);
		m_btNext.SetVisible(pagesNb > 1);
		m_btPrevious.SetLocked(m_page == 0);
		m_btNext.SetLocked(m_page == pagesNb - 1);
		m_input.SetVisible(m_isSaveMode);
		m_btSave.SetVisible(m_isSaveMode);
	}

	private void OnDeleteAnswer(int button)
	{
		if (button == 0 && m_fileToDelete != null)
		{
			SSingleton<SDataSave>.Inst.DeleteSave(m_fileToDelete);
			Refresh();
		}
		m_fileToDelete = null;
	}
}
