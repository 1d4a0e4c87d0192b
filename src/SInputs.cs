/*
 * Holds the game's named key bindings as static KeyBinding objects, each with two key codes that
 * both trigger it and a pair of defaults. Constructing a binding adds it to m_inputs unless it is
 * hidden from options. SaveInputs, LoadInputs and SetDefaultInputs walk only that list, so hidden
 * bindings are never saved, loaded or reset. OnInit decides at startup whether to load stored
 * bindings or fall back to defaults, and other code then polls the bindings through IsKey,
 * IsKeyDown and IsKeyUp.
 */
using System.Collections.Generic;
using System.Text;
using UnityEngine;

public class SInputs : SSingleton<SInputs>
{
	public class KeyBinding
	{
		public string m_name;

		/// <summary>
		/// Index 0 is the primary key and index 1 the alternate. Either one fires the binding, but
		/// only index 0 appears in text shortcuts.
		/// </summary>
		public KeyCode[] m_keyCodes = new KeyCode[2];

		public KeyCode[] m_defaultValues = new KeyCode[2];

		public bool m_hideInOptions;

		private string m_localizationFileTag;

		/// <summary>
		/// Registering in m_inputs here works for the static fields below because m_inputs is
		/// declared before them, and static initializers run in textual order.
		/// </summary>
		internal KeyBinding(string name, KeyCode defaultKey0, KeyCode defaultKey1 = KeyCode.None, bool hideFromOptions = false)
		{
			if (!hideFromOptions)
			{
				m_inputs.Add(this);
			}
			m_name = name;
			m_keyCodes[0] = (m_defaultValues[0] = defaultKey0);
			m_keyCodes[1] = (m_defaultValues[1] = defaultKey1);
			// A binding named Use, for example, yields the tag {Input_Use}.
			m_localizationFileTag = "{Input_" + m_name + "}";
		}

		public bool IsKey()
		{
			if (!Input.GetKey(m_keyCodes[0]))
			{
				return Input.GetKey(m_keyCodes[1]);
			}
			return true;
		}

		public bool IsKeyDown()
		{
			if (!Input.GetKeyDown(m_keyCodes[0]))
			{
				return Input.GetKeyDown(m_keyCodes[1]);
			}
			return true;
		}

		public bool IsKeyUp()
		{
			if (!Input.GetKeyUp(m_keyCodes[0]))
			{
				return Input.GetKeyUp(m_keyCodes[1]);
			}
			return true;
		}

		/// <summary>
		/// Searches textStatic for the tag but edits stringBuilder, so the caller must pass a
		/// builder holding the same text. StringBuilder.Replace swaps every occurrence. Mouse
		/// buttons get localized names and other keys their KeyCode name, so Use shows as [E].
		/// </summary>
		internal void ReplaceKeyShortcut(string textStatic, StringBuilder stringBuilder)
		{
			if (textStatic.IndexOf(m_localizationFileTag) >= 0)
			{
				string text = m_keyCodes[0].ToString();
				if (m_keyCodes[0] == KeyCode.Mouse0)
				{
					text = SLoc.GetText("INPUT_LEFT_CLICK");
				}
				else if (m_keyCodes[0] == KeyCode.Mouse1)
				{
					text = SLoc.GetText("INPUT_RIGHT_CLICK");
				}
				stringBuilder.Replace(m_localizationFileTag, "[" + text + "]");
			}
		}
	}

	public static List<KeyBinding> m_inputs = new List<KeyBinding>();

	/// <summary>
	/// With a French system language, left takes Q and heal takes A, so the two swap keys and never
	/// share one.
	/// </summary>
	public static KeyBinding left = new KeyBinding("Left", (Application.systemLanguage == SystemLanguage.French) ? KeyCode.Q : KeyCode.A);

	public static KeyBinding right = new KeyBinding("Right", KeyCode.D);

	public static KeyBinding up = new KeyBinding("Up", (Application.systemLanguage == SystemLanguage.French) ? KeyCode.Z : KeyCode.W, KeyCode.Space);

	public static KeyBinding down = new KeyBinding("Down", KeyCode.S);

	public static KeyBinding fire = new KeyBinding("Fire", KeyCode.Mouse0);

	public static KeyBinding use = new KeyBinding("Use", KeyCode.E);

	public static KeyBinding miniaturizor = new KeyBinding("Miniaturizor", KeyCode.Mouse1);

	public static KeyBinding inventory = new KeyBinding("Inventory", KeyCode.F2, KeyCode.I);

	public static KeyBinding heal = new KeyBinding("Heal", (Application.systemLanguage == SystemLanguage.French) ? KeyCode.A : KeyCode.Q);

	public static KeyBinding lastSelection = new KeyBinding("LastSelection", KeyCode.X);

	public static KeyBinding item1 = new KeyBinding("Item1", KeyCode.Alpha1);

	public static KeyBinding item2 = new KeyBinding("Item2", KeyCode.Alpha2);

	public static KeyBinding item3 = new KeyBinding("Item3", KeyCode.Alpha3);

	public static KeyBinding item4 = new KeyBinding("Item4", KeyCode.Alpha4);

	public static KeyBinding item5 = new KeyBinding("Item5", KeyCode.Alpha5);

	public static KeyBinding item6 = new KeyBinding("Item6", KeyCode.Alpha6);

	public static KeyBinding item7 = new KeyBinding("Item7", KeyCode.Alpha7);

	public static KeyBinding item8 = new KeyBinding("Item8", KeyCode.Alpha8);

	public static KeyBinding item9 = new KeyBinding("Item9", KeyCode.Alpha9);

	public static KeyBinding item0 = new KeyBinding("Item0", KeyCode.Alpha0);

	public static KeyBinding qsave = new KeyBinding("QuickSave", KeyCode.F5);

	public static KeyBinding qload = new KeyBinding("QuickLoad", KeyCode.F8);

	public static KeyBinding help = new KeyBinding("Help", KeyCode.F1);

	public static KeyBinding hideUI = new KeyBinding("HideUI", KeyCode.F11);

	/// <summary>
	/// Shift, Enter and Escape are hidden, so they stay out of m_inputs and always keep their
	/// constructor keys.
	/// </summary>
	public static KeyBinding shift = new KeyBinding("Shift", KeyCode.LeftShift, KeyCode.RightShift, hideFromOptions: true);

	public static KeyBinding zoom = new KeyBinding("Zoom", KeyCode.F3);

	public static KeyBinding enter = new KeyBinding("Enter", KeyCode.Return, KeyCode.None, hideFromOptions: true);

	public static KeyBinding escape = new KeyBinding("Escape", KeyCode.Escape, KeyCode.None, hideFromOptions: true);

	/// <summary>
	/// True only on the frame Escape goes down, and only while the screen does not lock input and
	/// no cinematic is playing.
	/// </summary>
	public static bool IsEscapePressedInScreen(SScreen screen)
	{
		if (escape.IsKeyDown() && !screen.IsInputLocked())
		{
			return !SGame.Cinematic;
		}
		return false;
	}

	internal static void SaveInputs()
	{
		for (int i = 0; i < m_inputs.Count; i++)
		{
			for (int j = 0; j < m_inputs[i].m_keyCodes.Length; j++)
			{
				SDataOptions.SaveKeyBinding(m_inputs[i]);
			}
		}
	}

	internal static void LoadInputs()
	{
		for (int i = 0; i < m_inputs.Count; i++)
		{
			for (int j = 0; j < m_inputs[i].m_keyCodes.Length; j++)
			{
				SDataOptions.LoadKeyBinding(m_inputs[i]);
			}
		}
	}

	internal static void SetDefaultInputs()
	{
		for (int i = 0; i < m_inputs.Count; i++)
		{
			for (int j = 0; j < m_inputs[i].m_keyCodes.Length; j++)
			{
				m_inputs[i].m_keyCodes[j] = m_inputs[i].m_defaultValues[j];
			}
		}
	}

	protected override void OnInit()
	{
		bool useAzertyDefaults = false;
		// A stored Azerty value of 0 or 1 is applied once and then overwritten with -2, so later
		// starts skip this branch. With no stored bindings yet, the system language decides
		// instead. Only the last branch reads stored bindings.
		if (PlayerPrefs.GetInt("Azerty", -1) >= 0)
		{
			useAzertyDefaults = PlayerPrefs.GetInt("Azerty", -1) == 1;
			Debug.Log("- Found deprecated Azerty preference. Force to azerty defaults =" + useAzertyDefaults);
			PlayerPrefs.SetInt("Azerty", -2);
		}
		else if (PlayerPrefs.GetInt("Input_Down_0", -1) == -1)
		{
			useAzertyDefaults = Application.systemLanguage == SystemLanguage.French;
			Debug.Log("- Keys prefs not yet registered. Force to azerty defaults =" + useAzertyDefaults);
		}
		else
		{
			LoadInputs();
		}
		// Resets key codes to the defaults that static initialization already chose by system
		// language. When this is false after the first two branches, bindings simply keep their
		// constructor values.
		if (useAzertyDefaults)
		{
			SetDefaultInputs();
		}
	}
}
