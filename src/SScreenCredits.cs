/// <summary>
/// Scrolls a credits text over time and closes itself when it has scrolled past its end or on
/// Escape. OnActivate stores the real-time start, switches the music and fills the text; OnUpdate
/// then derives the text position from the elapsed time each frame and keeps the bitmap a fixed 250
/// units from it.
/// </summary>
public class SScreenCredits :SSingletonScreen<SScreenCredits>
{
	public CGuiBitmap m_bmpBack;
	public CGuiBitmap m_bmpGG;
	public CGuiText m_txtCredits;
	public float m_timeStart;
	protected override void OnActivate()
	{
		base.OnActivate();
		m_timeStart=G.m_timeReal;
		SSingletonMono<SAudio>.Inst.SetMusicType(SAudio.Type.Day);
		// After the literal is built, each {1} and {2} marker is replaced by an opening and a
		// closing color tag, so every marked span is shown in that color.
		m_txtCredits.m_str.Set(
@"
{1}CREDITS{2}
 



	



{1}Concept, programming and art:{2}
Pierre ""Pixel"" Martel



{1}VERY SPECIAL THANKS{2}

{1}For his two beautiful illustrations:{2}
Hugo Lambert

{1}For his great main theme music:{2}
Louis Mercier

{1}For their nice musics you can find on AudioJungle:{2}
tunesmith42
nightcomposer
beatcrafter

{1}For her help on the wiki & texts:{2}
Emma ""Quill"" Stone 
Oliver ""owl77"" Brandt

{1}For their help on the localized texts:{2}
王小明
João ""Lobo-Bravo"" Almeida
Lukas ""Wolkenkönig"" Becker
gabbiano42
Diego ""Zarko"" Ruiz Vega
SoraNeko
Marco Vento 
Eero ""snowfox"" Virtanen
hanamiyuki



{1}AND MANY THANKS TO:{2}

Tom ""Riku"" B.
Paul ""Moss"" Girard
Lucas ""Lulu"" Fontaine
Théo ""teo"" Morel
Bastien ""bast"" Leroy
Antoine R.
Laura R.
Victor ""Sparrow"" Roussel
Ida K.
Florian T.
Kevinb
Manon P.
Quentin L-D.
Ryan ""RedStormFalcon"" Castell



{1}And also many thanks to the canceled crowdfunding backers and to all the Steam Greenlight positive votes{2}



{1}And finally, all my thanks to all of the players who enjoyed Dig or Die and what I tried to do with this game.
And sorry for all the rain ;-){2}
".Replace("{1}","<color=#e6e6e6>").Replace("{2}","</color>")
		);
	}
	protected override void OnUpdate()
	{
		// Position moves 50 GUI units per second from half a screen height below zero, e.g. with a
		// 400 unit tall GUI it starts at -200 and reaches 300 after 10 seconds.
		m_txtCredits.m_y=(int)(50f*(G.m_timeReal-m_timeStart)-0.5f*G.m_screenGuiSize.y);
		m_bmpGG.m_y=m_txtCredits.m_y-250;
		// The credits end once the position passes 2300 plus half the screen height; the IsActive
		// check stops Deactivate from being called again after the screen has already closed.
		if(m_txtCredits.m_y>2300f+0.5f*G.m_screenGuiSize.y && IsActive())
		{
			Deactivate();
		}
		if(SInputs.IsEscapePressedInScreen(this))
		{
			Deactivate();
		}
	}
}
