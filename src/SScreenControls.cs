/*
 * Key-binding editor. On init it lays the bindings out in two columns, each row being a label plus
 * two buttons for the two key slots. Clicking a slot puts it into capture mode and locks the other
 * buttons; the next released key fills it, or Escape empties it. Refresh redraws labels and
 * highlights codes bound more than once. OK saves and reactivates every screen; Back or Escape
 * reloads the saved bindings.
 */
using UnityEngine;

public class SScreenControls : SSingletonScreen<SScreenControls>
{
	// A line with a name and two inputs we can change
	private class CGuiInput
	{
		public CGuiText m_txt;
		public CGuiButton[] m_bts = new CGuiButton[2];
	}

	public CGuiBitmap m_bmpBack;

	public CGuiPanel m_btPanel;
	private CGuiInput[] m_guiInputs;

	public CGuiButton m_btDefault;
	public CGuiButton m_btOk;
	public CGuiButton m_btBack;

	/// <summary>
	/// int2.negative means no slot is being edited; otherwise x is the binding index and y the slot
	/// index.
	/// </summary>
	private int2 m_inputEdited = int2.negative;
	
	// Override methods
	protected override void OnInit()
	{
		base.OnInit();

		// Fields

		// We split the controls in two columns
		int nb = SInputs.m_inputs.Count;
		// Rows per column. With 9 bindings nbCol = 5: indices 0-4 go in the left column (x -750)
		// and 5-8 in the right (x 50).
		int nbCol = Mathf.CeilToInt((float)nb / 2);

		m_guiInputs = new CGuiInput[nb];
		for(int i = 0; i < nb; i++)
		{
			CGuiInput c = m_guiInputs[i] = new CGuiInput();

			// Rows are centered by integer math: with nbCol 5, nbCol/2 = 2, so i%5 = 0 sits at y
			// 120 and i%5 = 4 at y -120.
			c.m_txt = new CGuiText(this, m_btPanel,	EAnchor.Center, (i < nbCol ? -800 : 0) + 50, (nbCol/2 - (i % nbCol)) * 60, EAnchor.MiddleLeft, "-", 25, GColors.Enum.Blue, true);

			for (int j = 0; j < c.m_bts.Length; j++)
			{
				// Slot buttons sit 300 and 530 to the right of the column start and are 200 wide.
				c.m_bts[j] = new CGuiButton (this, m_btPanel, EAnchor.Center, (i < nbCol ? -800 : 0) + 300 + 230 * j, (nbCol/2 - (i % nbCol)) * 60, EAnchor.MiddleLeft);
				SInputs.KeyBinding inKey = SInputs.m_inputs[i];
				c.m_bts[j].m_textSize = 25;
				c.m_bts[j].SetText(inKey.m_keyCodes[j].ToString(), true);
				c.m_bts[j].m_height = 45;
				c.m_bts[j].m_width = 200;
			}
		}
	}
	
	protected override void OnActivate()
	{
		// Reloads saved bindings so unsaved edits from an earlier visit are dropped.
		SInputs.LoadInputs();
		Refresh();	
	}
	
	// Update and interface
	protected override void OnUpdate()
	{	
		if (m_btDefault.IsClicked())
		{
			SInputs.SetDefaultInputs();
			Refresh();
		}
		
		// Back without saving?
		if (m_btBack.IsClicked() || SInputs.IsEscapePressedInScreen(this) && m_inputEdited == int2.negative)
		{
			SInputs.LoadInputs();
			Deactivate();
		}
		
		// Validate?
		if (m_btOk.IsClicked()) 
		{
			SInputs.SaveInputs();
			SSingleton<SItems>.Inst.ReprocessStrings();
			// Reactivating refreshes every active screen, for example CGuiText labels re-reading
			// localized text, after the bindings change.
			SScreen.ReactivateAll();
			Deactivate();
		}
		
		// Modify a control
		bool isJustClicked = false;
		for(int i = 0; i < m_guiInputs.Length; i++)
		{
			for (int j = 0; j < m_guiInputs[i].m_bts.Length; j++)
			{
				// While editing, every button except the edited one is locked.
				m_guiInputs[i].m_bts[j].SetLocked(m_inputEdited != int2.negative && !(m_inputEdited.x == i && m_inputEdited.y == j));
				if (m_inputEdited == int2.negative && m_guiInputs[i].m_bts[j].IsClicked())
				{
					m_inputEdited = new int2(i,j);
					// Marks that the slot was entered this frame, so key capture waits until the
					// next frame.
					isJustClicked = true;
					Refresh();
				}
			}
		}
		if (m_inputEdited != int2.negative && !isJustClicked)
		{
			// -1 means nothing captured yet; it fails the >= 0 test below.
			KeyCode key = (KeyCode)(-1);
			KeyCode[] kcs = System.Enum.GetValues(typeof(KeyCode)) as KeyCode[];
			for(int i = 0; i < kcs.Length; i++)
			{
				// Escape is skipped here because it is handled separately below; codes 350 to 509
				// are also skipped. When several keys are released together, the last one in enum
				// order wins.
				if (Input.GetKeyUp(kcs[i]) && kcs[i] != KeyCode.Escape)
				{
					if ((int)kcs[i] < 350 || (int)kcs[i] > 509)
						key = kcs[i];
				}
			}
			if (SInputs.IsEscapePressedInScreen(this))
				key = 0; // No input
			if ((int)key >= 0)
			{
				SInputs.m_inputs[m_inputEdited.x].m_keyCodes[m_inputEdited.y] = key;
				m_inputEdited = int2.negative;	
				Refresh();
			}
		}
	}
	
	private void Refresh(bool isSetResRequired = false)
	{
		// Refresh texts
		int nb = SInputs.m_inputs.Count;
		for(int i = 0; i < nb; i++)
		{
			SInputs.KeyBinding inKey = SInputs.m_inputs[i];
			CGuiInput c = m_guiInputs[i];
			
			c.m_txt.SetText(SLoc.GetText("INPUT_" + inKey.m_name) + ":");

			for (int j = 0; j < c.m_bts.Length; j++)
			{
				// Code 0 shows as blank; the slot being edited shows "???".
				string str = inKey.m_keyCodes[j]==0?string.Empty:inKey.m_keyCodes[j].ToString();
				if(m_inputEdited.x == i && m_inputEdited.y == j)
					str = "???";
				c.m_bts[j].SetText(str, true);

				c.m_bts[j].m_isHighligted = false;
				for(int z = 0; z < nb; z++)
				{
					SInputs.KeyBinding inKey2 = SInputs.m_inputs[z];
					for (int k = 0;k < inKey2.m_keyCodes.Length; k++)
					{
						// Highlighted when any other slot (another binding, or the other slot of
						// the same binding) holds the same non-zero code. For example, if both
						// Jump slot 0 and Use slot 1 are Space, both buttons light up.
						if(inKey.m_keyCodes[j] != 0 && (i!=z || j!=k) && inKey.m_keyCodes[j] == inKey2.m_keyCodes[k])
						{
							c.m_bts[j].m_isHighligted = true;
						}
					}
				}
			}
		}

		SSingleton<SItems>.Inst.ReprocessStrings();
	}
}
