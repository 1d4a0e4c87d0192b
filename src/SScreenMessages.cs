/*
 * Shows the cinematic black overlay while SGame.Cinematic is set, and draws short on-screen
 * messages. AddMessage records each message with its real start time; every OnUpdate drops expired
 * messages and draws the rest around the parent's centre, with fades. Clean and ClearMessages both
 * empty the list.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Puts square black bars up and down the screen, and displays temporary mesages with a fade in or fade out.
/// </summary>
public class SScreenMessages : SSingletonScreen<SScreenMessages>
{
	public enum MessageType
	{
		Red, Normal
	}

	public class CGuiMessage
	{
		public float m_startTime;
		public string m_text;
		public MessageType m_type;
		public Vector2 m_guiPosOffset;
		public float m_duration;
		public float m_fadein;
		public float m_fadeout;

		public CGuiMessage(string text, MessageType type, Vector2 guiPos, float duration, float fadein, float fadeout)
		{
			m_text = text;
			m_guiPosOffset = guiPos;
			// The start time is taken at construction, so the duration counts from the AddMessage
			// call.
			m_startTime = SMain.Inst.GetTimeRealUpdated();
			m_type = type;
			m_duration = duration;
			m_fadein = fadein;
			m_fadeout = fadeout;
		}
	}

	public CGuiBitmap m_bmpCinematicsBlack;
	private List<CGuiMessage> m_guiMessages = new List<CGuiMessage>();
	private GUIStyle m_guiTextGuiStyle;
	public CGuiBasic m_guiMessagesParent;

	public void AddMessage(string text, MessageType type = MessageType.Normal, Vector2 centerOffset = new Vector2(), float duration = 1.50f, float fadein = 0.1f, float fadeout = 0.3f)
	{
		m_guiMessages.Add(new CGuiMessage(text, type, centerOffset, duration, fadein, fadeout));
	}

	public void Clean()
	{
		m_guiMessages.Clear();
	}

	public void ClearMessages()
	{
		m_guiMessages.Clear();
	}

	public int GetNbMessages()
	{
		return m_guiMessages.Count;
	}

	protected override void OnInit()
	{
		m_guiTextGuiStyle = new GUIStyle();
		m_guiTextGuiStyle.font = G.m_main.m_font;
		m_guiTextGuiStyle.alignment = TextAnchor.MiddleCenter;
	}

	protected override void OnUpdate()
	{
		m_bmpCinematicsBlack.SetVisible(SGame.Cinematic);
		m_bmpCinematicsBlack.SetColor(new Color(0, 0, 0, SGame.CinematicBlackAlpha));

		// Remove outdated messages
		m_guiMessages.RemoveAll(x => G.m_timeReal > x.m_startTime + x.m_duration);
		for (int i = 0; i < m_guiMessages.Count; i++)
		{
			CGuiMessage message = m_guiMessages[i];
			// Fade-in and fade-out are multiplied together. With the defaults (duration 1.5,
			// fade-in 0.1, fade-out 0.3), alpha is 0.5 at 0.05 s, 1 through the middle, and 0.5 at
			// 1.35 s.
			float alpha = Mathf.Clamp01((G.m_timeReal - message.m_startTime) / message.m_fadein)
			* Mathf.Clamp01((message.m_startTime + message.m_duration - G.m_timeReal) / message.m_fadeout);

			Vector2 p = m_guiMessagesParent.GetCenter() + message.m_guiPosOffset;
			CMesh<CMeshText>.Get(this, false).DrawGui(message.m_text,
				p, 30,
				EAnchor.Center,
				GetColorAlphaModified(Color.black, 1 + (alpha - 1) * 2));

			Color c;
			switch (message.m_type)
			{
				case MessageType.Normal:
					c = GColors.Get(GColors.Enum.BlueLight);
					break;
				case MessageType.Red:
					c = GColors.Get(GColors.Enum.Red);
					break;
				default:
					c = Color.white;
					break;
			}

			// The coloured copy is drawn second, shifted 2 units left and 2 in y, so the black
			// copy shows as an offset shadow.
			CMesh<CMeshText>.Get(this, false).DrawGui(message.m_text,
				new Vector2(p.x - 2, p.y + 2), 30,
				EAnchor.Center,
				GetColorAlphaModified(c, alpha));
		}
	}

	protected override void OnPostUpdate()
	{
	}
}
