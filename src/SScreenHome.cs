/*
 * Main menu screen. OnInit gives each of the four link buttons an icon, OnActivate shows the build
 * version and starts menu music, and OnUpdate sends each button to another screen, loads a game,
 * quits, or opens a web page.
 */
using UnityEngine;
public class SScreenHome :SSingletonScreen<SScreenHome>
{
	public CGuiBitmap m_bmpBack;
	public CGuiPanel m_btPanel;
	public CGuiBitmap m_bmpLogo;
	public CGuiText m_txtVersion;
	public CGuiButton m_btNew;
	public CGuiButton m_btLoad;
	public CGuiButton m_btHelp;
	public CGuiButton m_btOptions;
	public CGuiButton m_btQuit;
	public CGuiPanel m_panelInfos;
	public CGuiButton m_txtInfosLink1;
	public CGuiButton m_txtInfosLink2;
	public CGuiButton m_txtInfosLink3;
	public CGuiButton m_txtInfosLink4;
	public Sprite[] m_spBts;
	protected override void OnInit()
	{
		CGuiButton[] bNs={m_txtInfosLink1,m_txtInfosLink2,m_txtInfosLink3,m_txtInfosLink4};
		// Icons are taken from m_spBts by index, so it needs at least four sprites; text is
		// shifted 150 right to leave room for the icon placed at 100.
		for (int i=0;i<bNs.Length;++i)
		{
			bNs[i].m_isCentered=false;
			bNs[i].SetTextOffset(int2.right*150);
			CGuiBitmap bmp=new CGuiBitmap(this,bNs[i],EAnchor.MiddleLeft,100,0,EAnchor.Center);
			bmp.m_sprite=m_spBts[i];
		}
	}
	protected override void OnActivate()
	{
		TextAsset verText=Resources.Load("build_version") as TextAsset;
		// The shown build is the stored number plus one, e.g. text 41 shows build 42; text that is
		// not an integer makes Parse throw.
		int buildNumber=int.Parse(verText.text)+1;
		string version=string.Format("{0} (build {1})",0.2f,buildNumber);
		m_txtVersion.m_str.Set(SLoc.GetText("HOME_VERSION",false,version));
		SSingletonMono<SAudio>.Inst.SetMusicType(SAudio.Type.Menu);
		base.OnActivate();
	}
	protected override void OnUpdate()
	{
		if (m_btNew.IsClicked())
		{
			SSingletonScreen<SScreenChooseDifficulty>.Inst.Activate();
		}
		// Checked every frame: Load is locked while no .save file is found.
		bool loadingDisabled=SSingleton<SDataSave>.Inst.GetFilesByDate("*.save").Length==0;
		m_btLoad.SetLocked(loadingDisabled);
		if (m_btLoad.IsClicked())
		{
			SSingletonScreen<SScreenSave>.Inst.Open();
		}
		// Quick load needs at least one save and unlocked input.
		if (!loadingDisabled && SInputs.qload.IsKeyDown() && !IsInputLocked())
			SSingleton<SGame>.Inst.LoadGame(null);

		if (m_btHelp.IsClicked())
		{
			SSingletonScreen<SScreenHelp>.Inst.Activate();
		}
		if (m_btOptions.IsClicked())
		{
			SSingletonScreen<SScreenOptions>.Inst.Activate();
		}
		if (m_btQuit.IsClicked())
		{
			// The window is set to a small windowed size before quitting.
			Screen.SetResolution(624,384,false);
			Application.Quit();
		}
		
		// Each link button opens its own fixed web page.
		if (m_txtInfosLink1.IsClicked())
			Application.OpenURL("http://wiki.example");
		if (m_txtInfosLink2.IsClicked())
			Application.OpenURL("http://community.example/discussions");
		if (m_txtInfosLink3.IsClicked())
			Application.OpenURL("https://social.example/studio");
		if (m_txtInfosLink4.IsClicked())
			Application.OpenURL("https://social.example/studio-page");
	}
}
