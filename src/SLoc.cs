/*
 * Loads tab-separated translation files from the streaming assets folder into one dictionary of
 * sentences keyed by id, and static calls on the singleton serve text from it. On init or reload,
 * the language comes from the in-game option. The Steam client language replaces it when that
 * language has changed, and a forced global language replaces both. English is loaded first and
 * the chosen language on top, so ids the chosen file lacks keep their English text. A sentence
 * containing a brace rebuilds through a builder that fills up to four arguments and input
 * shortcuts, and it caches the result until the arguments change.
 */
using System.Collections.Generic;
using System.IO;
using System.Text;
using UnityEngine;

public class SLoc : SSingleton<SLoc> // LOC is also a prefix for Lines Of Code but I like it anyway
{	
	/// <summary>
	/// One translated entry. Text without any '{' is returned as is. Other text is rebuilt into
	/// m_textGenerated through its own builder.
	/// </summary>
	internal class Sentence
	{
		public string m_id;
		public string m_textStatic							= null;
		public StringBuilder m_stringBuilder				= null;
		public string m_textGenerated						= null;

		/// <summary>
		/// These are the arguments of the last build, compared with Equals, so a repeated call with
		/// the same values returns the cached m_textGenerated.
		/// </summary>
		private object m_lastArg1							= null;
		private object m_lastArg2							= null;
		private object m_lastArg3							= null;
		private object m_lastArg4							= null;

		//================================================================================
		//================================================================================
		public Sentence(string id, string text)
		{
			m_id				= id;
			// A literal backslash followed by n in the file becomes a real line break.
			m_textStatic		= text.Replace("\\n", "\n");
			if (m_textStatic.IndexOf("{") >= 0)
			{
				// The builder exists only for text with a brace, and GetText uses its null state
				// to skip all substitution.
				m_stringBuilder	= new System.Text.StringBuilder(m_textStatic, 256);
				// This forced build with no arguments fills m_textGenerated and records null as
				// the last arguments. A later unforced call without arguments therefore returns
				// this cached text, with any {1} to {4} placeholders still in it.
				GetText(true); // Init text
			}
		}

		//================================================================================
		// A few dynamic sentences to handle keyboard,gamepad displays, for player movements and shortcuts (action bar button)
		//================================================================================
		public string GetText(bool forceRegenDynamic, object arg1 = null, object arg2 = null, object arg3 = null, object arg4 = null)
		{
			if (m_stringBuilder == null)
			{
				return m_textStatic;
			}
				
			//---------------------------------------------------
			// Always generates for player controls like Keyboard/M:FORWARD
			if (forceRegenDynamic || !Equals(arg1, m_lastArg1) || !Equals(arg2, m_lastArg2) || !Equals(arg3, m_lastArg3) || !Equals(arg4, m_lastArg4))
			{
				// The new arguments are stored before building, so the next call with the same
				// values hits the cache.
				m_lastArg1			= arg1;
				m_lastArg2			= arg2;
				m_lastArg3			= arg3;
				m_lastArg4			= arg4;
				// The builder is reset to the raw template, so each build starts unsubstituted
				// rather than from the previous result.
				m_stringBuilder.Length = 0;
				m_stringBuilder.Append(m_textStatic);
				// A null argument leaves its placeholder untouched. Replacements run in order 1 to
				// 4 on the builder, so text inserted for an earlier argument is scanned by the
				// later ones.
				if (arg1 != null && m_textStatic.IndexOf("{1}") >= 0)
				{
					m_stringBuilder.Replace("{1}", arg1.ToString());
				}
				if (arg2 != null && m_textStatic.IndexOf("{2}") >= 0)
				{
					m_stringBuilder.Replace("{2}", arg2.ToString());
				}
				if (arg3 != null && m_textStatic.IndexOf("{3}") >= 0)
				{
					m_stringBuilder.Replace("{3}", arg3.ToString());
				}
				if (arg4 != null && m_textStatic.IndexOf("{4}") >= 0)
				{
					m_stringBuilder.Replace("{4}", arg4.ToString());
				}
				if (m_textStatic.IndexOf("{Input_") >= 0)
				{
					for (int i = 0; i < SInputs.m_inputs.Count; ++i)
					{
						// Each input in SInputs.m_inputs is handed the raw text and the builder in
						// turn.
						SInputs.m_inputs[i].ReplaceKeyShortcut(m_textStatic, m_stringBuilder);
					}
				}
				//---------------------------------------------------
				m_textGenerated		= m_stringBuilder.ToString();
				//---------------------------------------------------
				if (m_textGenerated.Contains("{") && !forceRegenDynamic)
				{
					// Leftover braces are reported only for unforced builds. Forced builds, such
					// as the constructor's build without arguments, can legitimately keep unfilled
					// placeholders.
					Debug.LogWarning("Translation invalid for id " + m_id + " [" + m_textStatic + "] arg1=" + arg1 + " arg2=" + arg2 + " arg3=" + arg3
										+ " (" + m_textGenerated + ")\n");
				}
			}
			// When nothing changed, this returns the text cached by the last build.
			return m_textGenerated;
		}
	}

	//================================================================================
	//================================================================================
	public static string[]					m_supportedLanguageNames = { "english", "English",
																		"german", "German",
																		"french", "French",
																		"italian", "Italian",
																		"spanish", "Spanish",
																		"schinese", "Simplified Chinese",
																		"russian", "Russian",
																		"japanese", "Japanese",
																		"finnish", "Finnish",
																		"brazilian", "Portuguese-Brazil",
																		"turkish", "Turkish"};

	/// <summary>
	/// Current language id. It is also the file name read from the localization folder.
	/// </summary>
	private string							m_language							= "english";
	
	/// <summary>
	/// Sentences by id. The dictionary is never cleared: each load overwrites matching ids, which
	/// is what lets English entries survive under another language.
	/// </summary>
	private Dictionary<string, Sentence>	m_dico								= new Dictionary<string, Sentence>();
	

	//================================================================================
	// id = sentence id
	// arg1, arg2 = dynamic arguments, for english necessarily; E.G. 'Player has {1} lifes' with arg1=1
	// forceRegenDynamic: for languages which require many string modifiers; Not very nice but couldn't find something else
	//================================================================================
	public static string GetText(string id, bool bColorize, string strColorPrefix, string strColorSuffix)
	{	// Colorizes the key shortcuts, which are written between brackets
		// This always forces regeneration. With colorize, every '[' gets the prefix before it and
		// every ']' gets the suffix after it, so 'Press [E]' becomes 'Press ' + prefix + '[E]' +
		// suffix.
		string text = GetText(id, true);
		return bColorize ? text.Replace("[", strColorPrefix + "[").Replace("]", "]" + strColorSuffix) : text;
	}

	/// <summary>
	/// Looks up the id in the singleton's dictionary and delegates to the sentence. An unknown id
	/// logs a warning and yields '-' instead of null.
	/// </summary>
	public static string GetText(string id, bool forceRegenDynamic = false, object arg1 = null, object arg2 = null, object arg3 = null, object arg4 = null)
	{
		Sentence sentence = null;
		SSingleton<SLoc>.Inst.m_dico.TryGetValue(id, out sentence);
		if (sentence != null)
		{
			return sentence.GetText(forceRegenDynamic, arg1, arg2, arg3, arg4);
		}
		else
		{
			Debug.LogWarning("Text '" + id + "' not found\n");
			return "-";
		}
	}

	//================================================================================
	// Called when selecting a language for testing (useful for dynamic strings update)
	//================================================================================
	public static void ReloadLanguage()
	{
		// Reloading creates new Sentence objects for every id found in the files, discarding their
		// cached generated texts.
		SSingleton<SLoc>.Inst.ReloadLanguage_();
	}

	//================================================================================
	//================================================================================
	public static string GetLanguage()
	{
		return SSingleton<SLoc>.Inst.m_language;
	}

	//================================================================================
	//================================================================================
	internal Dictionary<string, Sentence> GetDico()
	{
		return m_dico;
	}
	
	//================================================================================
	//================================================================================
	protected override void OnInit()
	{
		// The language is loaded as soon as the singleton initialises.
		ReloadLanguage();
	}

	//================================================================================
	//================================================================================
	private void ReloadLanguage_()
	{
		// Starts from the language saved in the options.
		m_language			= SDataOptions.LanguageSelectedInGame;
		//---------------------------------------------------
		string gameLanguage = G.m_skipSteam ? null : Steamworks.SteamApps.GetCurrentGameLanguage();
		// The Steam language overrides the in-game choice only when it differs from the last Steam
		// language seen. Both options are then saved, so later reloads keep it until Steam changes
		// again. When Steam is skipped, gameLanguage is null and this step is bypassed.
		if (gameLanguage != null && gameLanguage != SDataOptions.LanguageSelectedInSteam)
		{
			Debug.Log("Steam language modified to " + gameLanguage);
			SDataOptions.LanguageSelectedInSteam =
			SDataOptions.LanguageSelectedInGame	= m_language = gameLanguage;
		}
		//---------------------------------------------------
		if (G.m_languageForced != null)
		{
			// A forced global language wins over both, but it is not written to the options.
			m_language		= G.m_languageForced;
		}
		//---------------------------------------------------
		if (m_language != "english")
		{	// Reload english strings first, with the same method ; This will guarantee fallback to english if string not found
			// isDefault true suppresses the 'has to be reworked' warnings for the English base.
			SSingleton<SLoc>.Inst.LoadLanguage("english", true);
		}
		SSingleton<SLoc>.Inst.LoadLanguage(m_language, false);
		//---------------------------------------------------
		Debug.Log("- Language loaded: " + m_language);
	}

	//================================================================================
	//================================================================================
	private void LoadLanguage(string language, bool isDefault)
	{
		// A missing file only logs an error and leaves the dictionary as it was.
		string path				= Application.streamingAssetsPath+"/localization/"+language+".txt";
		//---------------------------------------------------
		if (!File.Exists(path))
		{
			Debug.LogError("- Localization file "+path+" not found.\n");
			return;
		}
		//---------------------------------------------------
		string[]		allLines	= File.ReadAllLines(path);
		// The file must have more than two lines.
		SMisc.Assert(allLines.Length > 2);

		//---------------------------------------------------
		string log					= string.Empty;
		for (int i = 0; i < allLines.Length; ++i)
		{
			string line				= allLines[i].Trim();
			// Blank lines and lines starting with // are skipped.
			if (line == string.Empty || line.StartsWith("//"))
			{
				continue;
			}
			// Column 0 is the id, column 2 the translated text and column 3 a status. Column 1 is
			// never read.
			string[]split			= line.Split('\t');
			for (int j = 0; j < split.Length; ++j)
			{
				split[j]			= split[j].Trim();
			}
			// Rows with fewer than four columns or an empty text are logged as missing and not
			// stored, so any English entry loaded earlier stays in place.
			if (split.Length < 4 || split[2].Length == 0)
			{
				// i+1 turns the array index into the 1-based line number of the file.
				log					+= language + " localization missing on l" + (i+1) + " : [" + line + "]\n";
			}
			else
			{
				// A status other than OK is reported for non-default languages, but the text is
				// still stored.
				if (split[3] != "OK" && !isDefault)
				{
					log				+= language + " localization has to be reworked on l" + (i+1) + " : [" + line + "]\n";
				}
				// A later row with the same id replaces an earlier one.
				m_dico[split[0]]	= new Sentence(split[0], split[2]);
			}
		}
		// All problems from one file are gathered into a single warning.
		if (log != string.Empty)
		{
			Debug.LogWarning(log);
		}
	}
}
