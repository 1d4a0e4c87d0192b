/*
 * Debug overlay and timing helpers. BeginFPS and EndFPS add up named durations, which UpdateFPS
 * averages per frame and logs with the global frame time every 10 seconds. AddDebugMessage
 * collects lines that DebugOnGui draws in red over the whole screen. OnUpdate toggles debug mode
 * with F12, runs keyboard cheats and mouse-cell editing only while debug is on, and marks lava
 * cells in the camera view on every frame, in or out of debug mode.
 */
using UnityEngine;
using System.Collections.Generic;

public class SScreenDebug : SSingletonScreen<SScreenDebug>
{
	public CGuiText			m_txtLive;

	/// <summary>
	/// Starting at -1 makes the first report fire as soon as real time passes 9 seconds; after that
	/// each window restarts at the time of the last report.
	/// </summary>
	private float			m_fpsTimeStart							=-1;
	private int				m_fpsFramesNb							=0;
	private Dictionary<string,float> m_fpsTimesStart				=new Dictionary<string, float>();
	private Dictionary<string,float> m_fpsTimesCumulated			=new Dictionary<string, float>();
	
	private GUIStyle		m_debugMessageStyle						=null;
	private string			m_debugMessage							=string.Empty;

	protected override void OnInit()
	{
		m_txtLive.SetVisible(false);
	}
	public void BeginFPS(string name)
	{
		// A second BeginFPS with the same name before EndFPS overwrites the earlier start.
		m_fpsTimesStart[name]=Time.realtimeSinceStartup;
	}
	public void EndFPS(string name,float duration=-1)
	{
		// With no explicit duration the name must have been started with BeginFPS first, otherwise
		// the dictionary lookup throws.
		if (duration<0)
			duration=Time.realtimeSinceStartup-m_fpsTimesStart[name];
		if (!m_fpsTimesCumulated.ContainsKey(name))
			m_fpsTimesCumulated[name]=0;
		m_fpsTimesCumulated[name]+=duration;
	}
	public void UpdateFPS()
	{
		m_fpsFramesNb++;

		if (Time.realtimeSinceStartup>m_fpsTimeStart+10f)
		{
			string details=string.Empty;
			foreach(KeyValuePair<string,float> kvp in m_fpsTimesCumulated)
				details+=kvp.Key+": "+SMisc.Round(1000f*kvp.Value/m_fpsFramesNb,5)+"\n";
			// Totals are cleared with each report so the next averages use only the next window's
			// frames.
			m_fpsTimesCumulated.Clear();
			details+=SSingleton<SResources>.Inst.GetDicosDebug();
			// Global frame time in ms, e.g. 10 s over 600 frames gives 16.7 ms, shown as 60 fps.
			float dt=1000f*(Time.realtimeSinceStartup-m_fpsTimeStart)/m_fpsFramesNb;
			Debug.Log("DT global: "+SMisc.Round(dt,1)+" ("+SMisc.Round(1000f/dt,1)+"fps)\n"+details);
			m_fpsFramesNb=0;
			m_fpsTimeStart=Time.realtimeSinceStartup;
		}
	}
	internal void AddDebugMessage(string text)
	{
		// Messages only accumulate; nothing in this class clears them.
		m_debugMessage+=text+"\n";
	}
	internal void DebugOnGui()
	{
		if (m_debugMessage!=string.Empty)
		{
			// The style is built on the first draw and reused afterwards.
			if (m_debugMessageStyle==null)
				m_debugMessageStyle=new GUIStyle()
				{
					fontSize=15,
					alignment=TextAnchor.MiddleCenter,
					font=SSingletonMono<SMain>.Inst.m_font,
					normal=new GUIStyleState(){textColor=new Color(1,0,0)},
				};
			GUI.Label(new Rect(10,10,Screen.width-20,Screen.height-20),m_debugMessage,m_debugMessageStyle);
		}
	}
	protected override void OnUpdate()
	{
		if (Input.GetKeyDown(KeyCode.F12))
		{
			// Debug can only be toggled when builds allow it or in the editor, and the live text
			// follows the new state.
			if (G.m_debugCanDebugInBuild || Application.isEditor)
			{
				G.m_debug=!G.m_debug;
				m_txtLive.SetVisible(G.m_debug);
			}
		}
		
		if (G.m_debug)
			UpdateDebug();

		if (G.m_debug)
		{
			if (SWorld.GridRectM2.Contains(G.m_mouseWorldPos))
				UpdateDebug_MouseInScreen();
		}

		// Camera bounds are truncated to ints and every cell in them flagged as lava is outlined
		// in red.
		for (int i=(int)G.m_camMin.x;i<G.m_camMax.x;++i)
		{
			for (int j=(int)G.m_camMin.y;j<G.m_camMax.y;++j)
			{
				if (SWorld.Grid[i,j].HasFlag(CCell.Flag_IsLava))
				{
					SMisc.DrawCell(new Vector2(i,j),Color.red,0);
				}
			}
		}
	}
	void UpdateDebug()
	{
		if (Input.GetKeyDown(KeyCode.KeypadDivide))
		{
			G.m_sunLight/=2f;
		}
		if (Input.GetKeyDown(KeyCode.KeypadMultiply))
		{
			G.m_sunLight*=2f;
		}
		if (Input.GetKeyDown(KeyCode.KeypadMinus))
		{
			// Halving has no lower bound, while doubling is capped at 64.
			Time.timeScale/=2f;
		}
		if (Input.GetKeyDown(KeyCode.KeypadPlus))
		{
			Time.timeScale=Mathf.Min(64,Time.timeScale*2);
		}
		if (Input.GetKeyDown(KeyCode.KeypadPeriod))
		{
			GVars.m_clock+=0.05f;
		}
		if (Input.GetKey(KeyCode.F2) && Input.GetMouseButtonDown(0))
		{
			G.m_pickups.Add(new CPickup(GItems.lightGem,G.m_mouseWorldPos));
		}
		
		if (Input.GetKey(KeyCode.Keypad4))
		{
			// Each held key moves the player 100 world units per second.
			G.m_player.Pos-=100*Vector2.right*Time.deltaTime;
		}
		if (Input.GetKey(KeyCode.Keypad6))
		{
			G.m_player.Pos+=100*Vector2.right*Time.deltaTime;
		}
		if (Input.GetKey(KeyCode.Keypad2))
		{
			G.m_player.Pos-=100*Vector2.up*Time.deltaTime;
		}
		if (Input.GetKey(KeyCode.Keypad8))
		{
			G.m_player.Pos+=100*Vector2.up*Time.deltaTime;
		}
		// Keeps the player at least 13 units from every grid edge, e.g. a width of 1000 clamps x
		// to 13..987.
		G.m_player.Pos=new Vector2(Mathf.Clamp(G.m_player.Pos.x,13,G.m_gs.x-13),Mathf.Clamp(G.m_player.Pos.y,13,G.m_gs.y-13));

		if (G.m_debug && Input.GetKeyDown(KeyCode.F1))
		{
			// F1 adds 100 of every non-null item, then fills the first twelve bar slots with
			// chosen stacks; a slot gets whatever Find returns, including no stack if that item is
			// absent.
			for (int i=0;i<GItems.m_itemsList.Count;++i)
			{
				CItem item=GItems.m_itemsList[i];
				if (item!=null)
					SSingleton<SItems>.Inst.AddToInventory(item,100);
			}
			int itemsBarIndex=0;
			G.m_itemsBarStacks[itemsBarIndex++]=G.m_inventoryItems.Find(x=>x.m_item==GItems.gunRifle);
			G.m_itemsBarStacks[itemsBarIndex++]=G.m_inventoryItems.Find(x=>x.m_item==GItems.gunShotgun);
			G.m_itemsBarStacks[itemsBarIndex++]=G.m_inventoryItems.Find(x=>x.m_item==GItems.gunMachineGun);
			G.m_itemsBarStacks[itemsBarIndex++]=G.m_inventoryItems.Find(x=>x.m_item==GItems.gunSnipe);
			G.m_itemsBarStacks[itemsBarIndex++]=G.m_inventoryItems.Find(x=>x.m_item==GItems.gunLaser);
			G.m_itemsBarStacks[itemsBarIndex++]=G.m_inventoryItems.Find(x=>x.m_item==GItems.light);
			G.m_itemsBarStacks[itemsBarIndex++]=G.m_inventoryItems.Find(x=>x.m_item==GItems.wallWood);
			G.m_itemsBarStacks[itemsBarIndex++]=G.m_inventoryItems.Find(x=>x.m_item==GItems.wallReinforced);
			G.m_itemsBarStacks[itemsBarIndex++]=G.m_inventoryItems.Find(x=>x.m_item==GItems.wallConcrete);
			G.m_itemsBarStacks[itemsBarIndex++]=G.m_inventoryItems.Find(x=>x.m_item==GItems.potionHp);
			G.m_itemsBarStacks[itemsBarIndex++]=G.m_inventoryItems.Find(x=>x.m_item==GItems.flashLight);
			G.m_itemsBarStacks[itemsBarIndex++]=G.m_inventoryItems.Find(x=>x.m_item==GItems.miniaturizorMK5);
		}
		if (G.m_debugCameras)
		{
			// Draws the world bounds, the whole screen in GUI units, and the fixed GUI resolution
			// centered inside it.
			Rect a=new Rect(0,0,10,10);
			SMisc.DrawRect(new Rect(0,0,G.m_gs.x,G.m_gs.y),Color.white,0);

			a=new Rect(0,0,Screen.width/G.m_guiToScreen,Screen.height/G.m_guiToScreen);
			SMisc.DrawGuiRect(a,Color.magenta);

			a=new Rect(a.center.x-0.5f*G.m_guiRes.x,a.center.y-0.5f*G.m_guiRes.y,G.m_guiRes.x,G.m_guiRes.y);
			SMisc.DrawGuiRect(a,Color.magenta);
		}
	}
	void UpdateDebug_MouseInScreen()
	{
		int2 mouseGridPos=G.m_mouseWorldPosInt;

		if (Input.GetMouseButton(0) && Input.GetKey(KeyCode.F4))
		{
			//test aquifère:
			SWorld.Grid[mouseGridPos.x,mouseGridPos.y].m_water+=Input.GetKey(KeyCode.LeftShift)?3:0.5f;
			if (Input.GetKey(KeyCode.LeftAlt))
				SWorld.Grid[mouseGridPos.x,mouseGridPos.y].SetFlag(CCell.Flag_IsLava,true);
		}
		// F5 to F8 and Keypad7 rewrite the cell under the mouse on every frame while held, setting
		// its background and content.
		if (Input.GetKey(KeyCode.F5))
		{
			SWorld.Grid[mouseGridPos.x,mouseGridPos.y].SetBgSurface(null);
			// The force list uses the flat index x*height+y. The cell's entry is dropped before its
			// content is replaced.
			SWorld.CellsWithForce.RemoveFirst(mouseGridPos.x*G.m_gs.y+mouseGridPos.y);
			SSingleton<SWorld>.Inst.SetContent(mouseGridPos,null);
		}
		if (Input.GetKey(KeyCode.F6))
		{
			SWorld.Grid[mouseGridPos.x,mouseGridPos.y].SetBgSurface(GSurfaces.bgDirt);
			SWorld.CellsWithForce.RemoveFirst(mouseGridPos.x*G.m_gs.y+mouseGridPos.y);
			SSingleton<SWorld>.Inst.SetContent(mouseGridPos,GItems.dirt);
			SWorld.Grid[mouseGridPos.x,mouseGridPos.y].SetGrass(true);
		}
		if (Input.GetKey(KeyCode.F7))
		{
			SWorld.Grid[mouseGridPos.x,mouseGridPos.y].SetBgSurface(GSurfaces.bgRock);
			SWorld.CellsWithForce.RemoveFirst(mouseGridPos.x*G.m_gs.y+mouseGridPos.y);
			SSingleton<SWorld>.Inst.SetContent(mouseGridPos,GItems.rock);
		}
		if (Input.GetKey(KeyCode.F8))
		{
			SWorld.Grid[mouseGridPos.x,mouseGridPos.y].SetBgSurface(GSurfaces.bgGranit);
			SWorld.CellsWithForce.RemoveFirst(mouseGridPos.x*G.m_gs.y+mouseGridPos.y);
			SSingleton<SWorld>.Inst.SetContent(mouseGridPos,GItems.lightonium);
		}
		if (Input.GetKey(KeyCode.Keypad7))
		{
			SWorld.Grid[mouseGridPos.x,mouseGridPos.y].SetBgSurface(GSurfaces.bgRock);
			SWorld.CellsWithForce.RemoveFirst(mouseGridPos.x*G.m_gs.y+mouseGridPos.y);
			SSingleton<SWorld>.Inst.SetContent(mouseGridPos,GItems.iron);
		}
		if (Input.GetKeyDown(KeyCode.KeypadDivide))
		{
			CUDesc units=GUnits.antClose4;
			// The spawned unit is cast to CUnitMonster to make it aggressive.
			CUnit unit=SSingleton<SUnits>.Inst.SpawnUnit(units,mouseGridPos);
			(unit as CUnitMonster).SetAggressiveAndPropagate(true);
		}
		
		CCell mouseCell=G.m_mouseCell;
		CItemCell c=mouseCell.GetContent();
		float hours=GVars.m_clock*24;
		// When the HUD is hidden the live text is blanked and the rest is skipped.
		if (SScreenHud.m_hideUI)
		{
			m_txtLive.m_str.Set(string.Empty);
			return;
		}
		// Hours come from the clock fraction, e.g. clock 0.53 gives 12.72 h, shown as 12h43;
		// electricity 37 is shown split as 2 - 5 by /16 and %16.
		m_txtLive.m_str.Set(new object[]{"DEBUG MODE. ",
			"\nTime scale=",Time.timeScale," clock=",SMisc.Round(GVars.m_clock,4),"(",(int)(hours),"h",(int)((hours%1f)*60f),") lp=",SGame.LavaPressure,
			"\nMouse Cell ",G.m_mouseWorldPosInt.x,":",G.m_mouseWorldPosInt.y,": Light=",SMisc.Round(mouseCell.m_light/255f,2)," Force=",mouseCell.m_forceX,":",mouseCell.m_forceY," max=",SSingleton<SWorld>.Inst.GetForceMaxInCell(G.m_mouseWorldPosInt.x,G.m_mouseWorldPosInt.y)," Water=",mouseCell.m_water," Content=",mouseCell.GetContent()!=null?mouseCell.GetContent().m_id.ToString():"-"," ",(c!=null)?" HP="+mouseCell.m_contentHP+"/"+c.m_hpMax:string.Empty,
			"\nelectricity=",mouseCell.m_electricity," (",mouseCell.m_electricity/16," - ",mouseCell.m_electricity%16,")"," item.electric=",SItems.ItemsPluginData[(int)mouseCell.m_contentId].m_electricValue,":",SItems.ItemsPluginData[(int)mouseCell.m_contentId].m_electricOutlet,
			"\nMouse Pos: light= ",SMisc.Round(SSingleton<SWorld>.Inst.GetLight(G.m_mouseWorldPos,false),2)});
	}

}
