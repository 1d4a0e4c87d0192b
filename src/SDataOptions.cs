using UnityEngine;

/// <summary>
/// Player options kept in PlayerPrefs: resolution, sound, language and key bindings. A key binding
/// is stored per slot as "Input_&lt;Name&gt;_&lt;slot&gt;" holding the KeyCode number.
/// </summary>
public class SDataOptions : SSingleton<SDataOptions>
{
	// Below zero until the launcher sets the first resolution
	public int ResX
	{
		get { return PlayerPrefs.GetInt("ResX", -1); }
		set { PlayerPrefs.SetInt("ResX", value); }
	}
	public int ResY
	{
		get { return PlayerPrefs.GetInt("ResY", -1); }
		set { PlayerPrefs.SetInt("ResY", value); }
	}
	public bool FullScreen
	{
		get { return PlayerPrefs.GetInt("FullScreen", 1) == 1; }
		set { PlayerPrefs.SetInt("FullScreen", value ? 1 : 0); }
	}
	public bool Sound
	{
		get { return PlayerPrefs.GetInt("Sound", 1) == 1; }
		set { PlayerPrefs.SetInt("Sound", value ? 1 : 0); }
	}
	// 0 to 1
	public float SoundVolume
	{
		get { return PlayerPrefs.GetFloat("SoundVolume", 1f); }
		set { PlayerPrefs.SetFloat("SoundVolume", Mathf.Clamp01(value)); }
	}

	// Name of a localization file
	public static string LanguageSelectedInGame
	{
		get { return PlayerPrefs.GetString("LanguageSelectedInGame", "english"); }
		set { PlayerPrefs.SetString("LanguageSelectedInGame", value); }
	}
	// Steam language seen last time, empty before the first launch
	public static string LanguageSelectedInSteam
	{
		get { return PlayerPrefs.GetString("LanguageSelectedInSteam", string.Empty); }
		set { PlayerPrefs.SetString("LanguageSelectedInSteam", value); }
	}

	public static void SaveKeyBinding(SInputs.KeyBinding binding)
	{
		for (int i = 0; i < binding.m_keyCodes.Length; i++)
			PlayerPrefs.SetInt(GetKeyBindingKey(binding, i), (int)binding.m_keyCodes[i]);
	}

	// A slot never saved keeps its current key
	public static void LoadKeyBinding(SInputs.KeyBinding binding)
	{
		for (int i = 0; i < binding.m_keyCodes.Length; i++)
			binding.m_keyCodes[i] = (KeyCode)PlayerPrefs.GetInt(GetKeyBindingKey(binding, i), (int)binding.m_keyCodes[i]);
	}

	private static string GetKeyBindingKey(SInputs.KeyBinding binding, int slot)
	{
		return "Input_" + binding.m_name + "_" + slot;
	}
}
