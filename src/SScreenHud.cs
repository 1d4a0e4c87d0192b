/*
 * In-game HUD drawn each frame: clock needle, HP text and bar, icons for active devices, and the
 * menu button, plus Escape, hide-UI, quick save, quick load and help shortcuts. The static
 * m_hideUI is shared with other screens, such as the debug screen, which blanks its text while it
 * is set. Last, each inventory item except the first and each living unit gets OnDisplayHud.
 */
using UnityEngine;
using System.Collections.Generic;

public class SScreenHud :SSingletonScreen<SScreenHud>
{
	public CGuiBitmap			m_bmpClock;
	public CGuiBitmap			m_bmpClockNeedle;
	public CGuiText				m_guiHp;
	public CGuiButton			m_btMenu;
	public static bool			m_hideUI						=false;
	private List<CGuiItem>		m_guiItemsPassive				=new List<CGuiItem>();
	
	protected override void OnInit()
	{
		base.OnInit();
	}
	protected override void OnUpdate()
	{
		m_bmpClock.SetVisible(!m_hideUI);
		m_bmpClockNeedle.SetVisible(!m_hideUI);
		// One full turn per clock unit, starting straight down: clock 0 gives -π/2, clock 0.25
		// gives -π.
		m_bmpClockNeedle.m_angle=-Mathf.PI/2-GVars.m_clock*Mathf.PI*2f;

		m_guiHp.SetVisible(!m_hideUI && !SGame.Cinematic);

		int hpWholeNb=Mathf.CeilToInt(G.m_player.GetHp());
		// Text is rebuilt only when the rounded-up HP changes, e.g. 47.2 and 47.9 both show 48.
		if (m_guiHp.m_str.IsModified(hpWholeNb))
		{
			m_guiHp.m_str.Set(SLoc.GetText("HP_BAR",false,hpWholeNb,G.m_player.GetHpMax()));
		}

		if (m_guiHp.IsVisible())//draw custom bar HP
		{
			// Blue 200x30 frame centered on the HP text, a dark inset 2 units in, and a red fill
			// scaled by the HP ratio, e.g. half HP fills 98 of 196.
			float prct=G.m_player.GetHp()/G.m_player.GetHpMax();
			Rect r=new Rect(0,10,200,30);
			r.center=m_guiHp.GetCenter();
			CMesh<CMeshSprite>.Get(this,false).DrawGui(r,G.m_main.m_spriteWhite,GetColorAlphaModified (GColors.Get(GColors.Enum.BlueLight)),0);
			r=new Rect(r.x+2,r.y+2,r.width-4,r.height-4);
			CMesh<CMeshSprite>.Get(this,false).DrawGui(r,G.m_main.m_spriteWhite,GetColorAlphaModified (new Color(0.2f,0.2f,0.2f)),0);
			r=new Rect(r.x,r.y,r.width*prct,r.height);
			CMesh<CMeshSprite>.Get(this,false).DrawGui(r,G.m_main.m_spriteWhite,GetColorAlphaModified (new Color(0.8f,0f,0)),0);
		}
		
		int numPassive=0;
		// Runs from the end down to index 1, leaving index 0 out.
		for (int i=G.m_inventoryItems.Count-1;i>0;--i)//skip HP
		{
			CItem_Device id=G.m_inventoryItems[i].m_item as CItem_Device;
			if (id!=null && !m_hideUI)
			{
				CItem_Device best=SSingleton<SItems>.Inst.GetBestOfGroupInBar(id.m_groupId,false);//check if actually displayed
				// A device is shown if it is passive and the best of its group in the bar, or if
				// its timed effect is active.
				if ((id.m_isPassive && best==id) || id.IsDurationItemActive())//is the best
				{
					if (m_guiItemsPassive.Count<=numPassive)
					{
						// Icon slots are created on demand 64 units apart leftward from the upper
						// right, reused on later frames, and the unused ones are hidden after the
						// loop.
						m_guiItemsPassive.Add(new CGuiItem(this,m_guiRoot,EAnchor.UpperRight,-40-64*numPassive,-70,EAnchor.Center));
						m_guiItemsPassive[numPassive].m_isBackVisible=false;
					}
					m_guiItemsPassive[numPassive].SetStack(G.m_inventoryItems[i]);
					// Seconds left, rounded up: last use 100 plus duration 30 minus time 112.5
					// shows 18.
					m_guiItemsPassive[numPassive].SetTxtAdditionnal(Mathf.CeilToInt(id.m_lastUseTime+id.m_duration-G.m_simuTime));
					numPassive++;
				}
			}
		}
		for (int i=numPassive;i<m_guiItemsPassive.Count;++i)
		{
			m_guiItemsPassive[i].SetVisible(false);
		}
		
		m_btMenu.SetVisible(!m_hideUI && SGame.Playing && !SGame.Cinematic);
		if (m_btMenu.IsClicked())
		{
			SSingletonScreen<SScreenPause>.Inst.Activate();
		}
		// Escape closes crafting first, then the inventory, and only opens the pause screen when
		// neither is open.
		if (SInputs.IsEscapePressedInScreen(this))
		{
			if (SSingletonScreen<SScreenCrafting>.Inst.IsOpen())
			{
				SSingletonScreen<SScreenCrafting>.Inst.Open(false);
			}
			else if (SSingletonScreen<SScreenInventory>.Inst.IsOpen())
			{
				SSingletonScreen<SScreenInventory>.Inst.Open(false);
			}
			else
			{
				SSingletonScreen<SScreenPause>.Inst.Activate();
			}
		}
		if (SInputs.hideUI.IsKeyDown())
		{
			m_hideUI=!m_hideUI;
		}

		// Quick save, quick load and help are off in debug mode; saving also needs CheckSave,
		// loading needs Playing.
		if (!G.m_debug && SInputs.qsave.IsKeyDown() && SSingleton<SGame>.Inst.CheckSave())
		{
			SSingleton<SGame>.Inst.SaveGame(null);
		}
		if (!G.m_debug && SInputs.qload.IsKeyDown() && SGame.Playing)
			SSingleton<SGame>.Inst.LoadGame(null);
		if (!G.m_debug && SInputs.help.IsKeyDown() && !IsInputLocked())
			SSingletonScreen<SScreenHelp>.Inst.Activate();

		for (int i=G.m_inventoryItems.Count-1;i>0;--i)//skip HP
		{
			if (G.m_inventoryItems[i]!=null)
				G.m_inventoryItems[i].m_item.OnDisplayHud(this);
		}
		for (int i=0;i<G.m_units.Count;++i)
		{
			if (G.m_units[i]!=null && G.m_units[i].IsAlive())
				G.m_units[i].OnDisplayHud(this);
		}
	}
}
