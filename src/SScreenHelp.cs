/*
 * Help screen that pauses the game while open and shows localized help entries with marked parts
 * in a light blue color. The back button, Escape or the help key close it, and the credits button
 * opens the credits over it.
 */
using UnityEngine;
public class SScreenHelp :SSingletonScreen<SScreenHelp>
{
	public CGuiBitmap m_bmpBack;
	public CGuiPanel m_btPanel;
	public CGuiText m_txtHelp;
	public CGuiButton m_btBack;
	public CGuiButton m_btCredits;
	
	protected override void OnActivate()
	{
		base.OnActivate();
		G.m_isPaused=true;
		// Entries come in three groups separated by a blank line, each entry colorized with the
		// same tag pair.
		m_txtHelp.m_str.Set(new object[]{
						SLoc.GetText("HELP_1",bColorize:true,strColorPrefix:"<color=#9bdeed>",strColorSuffix:"</color>"),"\n",
						SLoc.GetText("HELP_2",bColorize:true,strColorPrefix:"<color=#9bdeed>",strColorSuffix:"</color>"),"\n",
						SLoc.GetText("HELP_3",bColorize:true,strColorPrefix:"<color=#9bdeed>",strColorSuffix:"</color>"),"\n",
						SLoc.GetText("HELP_4",bColorize:true,strColorPrefix:"<color=#9bdeed>",strColorSuffix:"</color>"),"\n",
						SLoc.GetText("HELP_5",bColorize:true,strColorPrefix:"<color=#9bdeed>",strColorSuffix:"</color>"),"\n",
						SLoc.GetText("HELP_6",bColorize:true,strColorPrefix:"<color=#9bdeed>",strColorSuffix:"</color>"),"\n",
					"\n",	SLoc.GetText("HELP_10",bColorize:true,strColorPrefix:"<color=#9bdeed>",strColorSuffix:"</color>"),"\n",
						SLoc.GetText("HELP_11",bColorize:true,strColorPrefix:"<color=#9bdeed>",strColorSuffix:"</color>"),"\n",
						SLoc.GetText("HELP_12",bColorize:true,strColorPrefix:"<color=#9bdeed>",strColorSuffix:"</color>"),"\n",
						SLoc.GetText("HELP_13",bColorize:true,strColorPrefix:"<color=#9bdeed>",strColorSuffix:"</color>"),"\n",
						
					"\n",	SLoc.GetText("HELP_20",bColorize:true,strColorPrefix:"<color=#9bdeed>",strColorSuffix:"</color>"),"\n",
						SLoc.GetText("HELP_21",bColorize:true,strColorPrefix:"<color=#9bdeed>",strColorSuffix:"</color>"),"\n",
						SLoc.GetText("HELP_22",bColorize:true,strColorPrefix:"<color=#9bdeed>",strColorSuffix:"</color>"),"\n",
						SLoc.GetText("HELP_23",bColorize:true,strColorPrefix:"<color=#9bdeed>",strColorSuffix:"</color>"),"\n",
						SLoc.GetText("HELP_24",bColorize:true,strColorPrefix:"<color=#9bdeed>",strColorSuffix:"</color>"),"\n"
						});
	}
	protected override void OnDeactivate()
	{
		// The game stays paused if the pause screen is still active, so closing help opened from
		// the pause menu does not resume play.
		if (!SSingletonScreen<SScreenPause>.Inst.IsActive(true))
			G.m_isPaused=false;
		base.OnDeactivate();
	}
	protected override void OnUpdate()
	{
		// The help key that opens this screen from the HUD also closes it, but only while input is
		// not locked.
		if (m_btBack.IsClicked() || SInputs.IsEscapePressedInScreen(this) || (!IsInputLocked() && SInputs.help.IsKeyDown()))
		{
			Deactivate();
		}
		if (m_btCredits.IsClicked())
		{
			SSingletonScreen<SScreenCredits>.Inst.Activate();
		}
	}
}
