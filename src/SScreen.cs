/*
 * Base for full-screen GUI layers found as children of the "_Screens" object. InitScreens must run
 * first to register them. OnUpdateAll then fades each one's alpha toward active or inactive,
 * toggles its GameObject and runs its update hooks, and finally picks the modal screen. The modal
 * screen and the activation frame together decide IsInputLocked, which widgets consult before
 * reacting to the mouse. Start wires public CGui fields to the screen's root GUI by reflection.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Reflection;

public abstract class SScreen : MonoBehaviour
{
	public bool m_isModal = false;

	private float m_alpha = 0;
	private string m_name;
	private bool m_isActive = false;
	private float m_alphaLockEndTime = 0;
	/// <summary>
	/// Frame of the last inactive-to-active switch, used to ignore input on that same frame.
	/// </summary>
	protected int m_activationFrame = 0;

	protected CGuiBasic m_guiRoot = new CGuiBasic();

	/// <summary>
	/// Shared by all screens; rebuilt every OnUpdateAll.
	/// </summary>
	private static SScreen m_screenModal = null;
	private static List<SScreen> m_screens = new List<SScreen>();

	public static void ReactivateAll()
	{
		// Uses IsActive(false) so screens still fading in count as active. Calling Activate on
		// them does not reset their activation frame but does rerun their activation hooks.
		for(int i = 0; i < m_screens.Count; i++)
		{
			if (m_screens[i].IsActive(false))
				m_screens[i].Activate();
		}
	}
	
	// Static and global methods
	internal static void InitScreens()
	{
		// Get screen objects and set them up
		GameObject go = GameObject.Find("_Screens");
		for (int i = 0; i < go.transform.childCount; i++)
		{
			Transform t = go.transform.GetChild(i);
			SScreen screen = t.GetComponent<SScreen>();		
			m_screens.Add(screen);

			screen.OnInit_Base();
		}
	}
	
	// Updates all the screens and finds the active modal screen
	internal static void OnUpdateAll()
	{
		SSingletonScreen<SScreenDebug>.Inst.BeginFPS("\tSScreen");

		int screensNb = m_screens.Count;
		for (int i = 0; i < screensNb; i++)
		{
			m_screens[i].OnUpdate_Base();
		}

		// Modal screen to choose
		m_screenModal = null;
		// Fully faded-in modal screens only (IsActive defaults to requiring alpha 1); if several
		// qualify, the last in child order wins.
		for (int i = 0; i < screensNb; i++)
		{
			if (m_screens[i].IsActive() && m_screens[i].m_isModal)
				m_screenModal = m_screens[i];
		}

		SSingletonScreen<SScreenDebug>.Inst.EndFPS("\tSScreen", -1);
	}
		
	// Screens specific methods
	public float GetAlpha()
	{
		return m_alpha; 
	}

	public Color GetColorAlphaModified(Color c)
	{
		return new Color(c.r, c.g, c.b, c.a * m_alpha);
	}
	public Color GetColorAlphaModified(Color c, float alpha)
	{
		return new Color(c.r, c.g, c.b, c.a * m_alpha * alpha);
	}
	public string GetName()
	{
		return m_name; 
	}
	public bool IsActive(bool andAlphaFull = true)
	{
		return m_isActive && (!andAlphaFull || m_alpha == 1);
	}
	
	public bool IsInputLocked()
	{
		// Input is locked when another screen is modal, on the frame this screen was activated (so
		// the click that opened it does nothing here), or while it is inactive.
		return (m_screenModal != null && m_screenModal != this) || m_activationFrame == Time.frameCount || m_isActive == false;
	}
	
	// Internal methods
	public void OnInit_Base()
	{
		m_name = gameObject.name;	
		OnInit();
	}
	
	public void Activate(bool fadeDelay = false)
	{ 
		// Only a real transition records the frame, so repeated Activate calls keep input
		// unlocked.
		if (!m_isActive)
		{
			m_activationFrame = Time.frameCount;
		}
		m_isActive = true; 
		if (fadeDelay)
			m_alphaLockEndTime = G.m_timeReal + 0.1f; 

		m_guiRoot.OnActivateBase();
		OnActivate();
	}
	public void Deactivate(bool fadeDelay = true) 
	{ 
		m_isActive = false;
		if (fadeDelay)
			m_alphaLockEndTime = G.m_timeReal + 0.1f; 

		m_guiRoot.OnDeactivateBase();
		OnDeactivate();
	}
	
	public void OnUpdate_Base()
	{		
		// Modify alpha while changing screen
		if (G.m_timeReal >= m_alphaLockEndTime)
		{
			// At 10 per second a full fade from 0 to 1 or back takes 0.1 s.
			m_alpha = Mathf.MoveTowards(m_alpha, m_isActive?1:0, 10f * G.m_deltaTimeReal);
		}
		
		// Managing rendering
		if (gameObject.activeInHierarchy != m_alpha>0)
		{
			gameObject.SetActive(m_alpha>0);
		}
		
		// If part of this screen is still visible
		if (m_alpha > 0 && enabled)
		{						
			// Custom code
			OnUpdate();
			
			m_guiRoot.OnUpdateBase();
			
			OnPostUpdate();
		}
	}
	
	protected virtual void OnInit()
	{
	}
	protected virtual void OnActivate()
	{
	}
	protected virtual void OnDeactivate()
	{
	}
	protected virtual void OnUpdate()
	{
	}
	protected virtual void OnPostUpdate()
	{
	}

	protected virtual void Start()
	{	
		// Without an initialized Steam manager, and unless G.m_skipSteam is set, GUI fields are
		// left unwired.
		if(!SteamManager.Initialized && !G.m_skipSteam)
			return;

		// FindGuiObjects
		FieldInfo[] fields = GetType().GetFields();
		for(int i = 0; i < fields.Length; i++)
		{
			System.Type type = fields[i].FieldType;
			if(type == typeof(CGui) || type.IsSubclassOf(typeof(CGui)))
			{
				CGui g = fields[i].GetValue(this) as CGui;
				g.Init(this, m_guiRoot);
			}
		}
	}
}
