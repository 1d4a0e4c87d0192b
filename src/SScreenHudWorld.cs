/*
 * Draws world-anchored HUD overlays every update: status bars above the player, health bars over
 * damaged monsters and over damaged defense items in view, a use hint near an activable item,
 * floating pop texts and a timed ship message. AddPopText queues pop texts with their spawn time,
 * and OnUpdate prunes them once they are older than their lifetime. ShowShipMessage word-wraps its
 * text once and records the wrapped height, and OnUpdate then fades the message in and out against
 * simulation time. Bars are drawn in world units through the "Units" sprite mesh, while texts are
 * placed in GUI coordinates through WorldToGuiPoint.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

public class SScreenHudWorld : SSingletonScreen<SScreenHudWorld>
{
	/// <summary>
	/// One floating label whose start position and start time are fixed at creation, plus a random
	/// drift that shapes its path in OnUpdate.
	/// </summary>
	public class CPopText
	{
		public string m_text;
		public Vector2 m_startPos;
		public float m_startTime;
		public Vector2 m_speed;
		public PopTextType m_type;

		public CPopText(string text, Vector2 pos, PopTextType type)
		{
			m_text = text;
			m_startPos = pos;
			m_type = type;
			// Uses Time.time, the same clock OnUpdate uses to age and prune pop texts.
			m_startTime = Time.time;

			// The integer overload of Random.Range excludes its maximum, so x is one of -2, -1, 0
			// or 1 and y is 4 or 5.
			m_speed = new Vector2(UnityEngine.Random.Range(-2, 2), UnityEngine.Random.Range(4, 6));
		}
	}

	public enum PopTextType
	{
		Damage = 0,
		Bonus = 1,
		Craft = 2,
		Shield = 3,
	};

	public List<CPopText> m_popTexts = new List<CPopText>();
	/// <summary>
	/// Lifetime in seconds, used both to prune pop texts and to normalise their progress to 0..1.
	/// </summary>
	private const float m_popTextDuration = 1.0f;

	public Sprite m_spShipMessages;

	string		m_shipText = string.Empty;
	/// <summary>
	/// Until ShowShipMessage runs, the elapsed time computed in OnUpdate is enormous, so no message
	/// is shown.
	/// </summary>
	float		m_shipTextStartTime = float.MinValue;
	float		m_shipTextDuration = 1f;
	const float	m_shipTextWidth = 350f;

	public SScreenHudWorld()
	{
	}

	public void ShowShipMessage(string textId, float duration)
	{
		m_shipTextStartTime = G.m_simuTime;
		m_shipTextDuration = duration;

		// The wrapped height is written to m_shipTextHeight, which sizes the message background in
		// OnUpdate.
		m_shipText = CMesh<CMeshText>.Get(this).WordWrapGuiText(m_shipTextWidth, out m_shipTextHeight, SLoc.GetText(textId), 20f, EAnchor.UpperCenter, FontStyle.Normal, TextAlignment.Center);
	}

	public void AddPopText(string text, Vector2 pos, PopTextType type)
	{
		m_popTexts.Add(new CPopText(text, pos, type));
		m_popTextCount++;
	}

	public void Clean()
	{
		m_popTexts.Clear();
	}

	GUIStyle m_popTextGuiStyle;

	int		m_popTextCount = 0;
	float	m_shipTextHeight;

	protected override void OnInit()
	{
		m_popTextGuiStyle = new GUIStyle();
		m_popTextGuiStyle.font = G.m_main.m_font;
		m_popTextGuiStyle.alignment = TextAnchor.MiddleCenter;
	}

	protected override void OnUpdate()
	{
		float airRatio;

		airRatio = G.m_player.GetAir();
		// The air bar appears below 90% air. Above 20% it stays on; below that it blinks, showing
		// during the first half of every 0.5 s period.
		if (airRatio < 0.9f && !SGame.Cinematic)
		{
			if (airRatio > 0.2f || Time.time % 0.5f < 0.25f)
			{
				if (G.m_player.IsAlive())
				{
					Vector2 pos;

					pos = G.m_player.Pos + Vector2.up * 1.1f;
					CMesh<CMeshSprite>.Get("Units").Draw(pos, new Vector2(1.04f, 0.15f), SMain.Inst.m_spriteWhite, Color.black);
					// The inner bar is shifted left by half of its missing width, which keeps its
					// left edge fixed. For example, at a ratio of 0.6 it is 0.6 wide and centred
					// 0.2 left, so its left edge stays at -0.5, like a full bar.
					CMesh<CMeshSprite>.Get("Units").Draw(pos - Vector2.right * (1f - airRatio) * 0.5f, new Vector2(airRatio, 0.11f), SMain.Inst.m_spriteWhite, GColors.Get(GColors.Enum.BlueLight));
				}
			}
		}

		float hpRatio;
		hpRatio = G.m_player.GetHp() / G.m_player.GetHpMax();
		// Below 30% HP the bar always blinks, visible for 0.2 s of every 0.4 s.
		if (hpRatio < 0.3f && !SGame.Cinematic && Time.time % 0.4f < 0.2f && G.m_player.IsAlive())
		{
			Vector2 pos;
			pos = G.m_player.Pos + Vector2.up * 1.3f;
			CMesh<CMeshSprite>.Get("Units").Draw(pos, new Vector2(1.04f, 0.15f), SMain.Inst.m_spriteWhite, Color.black);
			CMesh<CMeshSprite>.Get("Units").Draw(pos - Vector2.right * (1f - hpRatio) * 0.5f, new Vector2(hpRatio, 0.11f), SMain.Inst.m_spriteWhite, Color.red);
		}

		float jetpackRatio;
		jetpackRatio = G.m_player.GetJetpackEnergy();
		// The jetpack bar is shown only while a jetpack item is in the bar and its energy is not
		// full.
		if (jetpackRatio < 1f && !SGame.Cinematic && G.m_player.IsAlive() && SItems.Inst.GetBestOfGroupInBar("Jetpack", false) != null)
		{
			Vector2 pos;
			pos = G.m_player.Pos + Vector2.up * 1.5f;
			CMesh<CMeshSprite>.Get("Units").Draw(pos, new Vector2(1.04f, 0.15f), SMain.Inst.m_spriteWhite, Color.black);
			CMesh<CMeshSprite>.Get("Units").Draw(pos - Vector2.right * (1f - jetpackRatio) * 0.5f, new Vector2(1f * jetpackRatio, 0.11f), SMain.Inst.m_spriteWhite, GColors.Get(GColors.Enum.Red));
		}

		for (int k = 0; k < G.m_units.Count; k++)
		{
			CUnitMonster monster;
			monster = G.m_units[k] as CUnitMonster;
			if (monster != null)
			{
				// Only living monsters that have lost HP get a bar, sized to the monster width and
				// placed 0.2 above its height.
				if (monster.IsAlive() && monster.GetHp() != monster.GetHpMax())
				{
					Vector2 monsterSize = monster.UDesc.m_size;
					Vector2 pos = monster.Pos + Vector2.up * (monsterSize.y + 0.2f);

					hpRatio = monster.GetHp() / monster.GetHpMax();
					CMesh<CMeshSprite>.Get("Units").Draw(pos, new Vector2(monsterSize.x + 0.04f, 0.15f), SMain.Inst.m_spriteWhite, Color.black);
					CMesh<CMeshSprite>.Get("Units").Draw(pos - Vector2.right * (monsterSize.x - monsterSize.x * hpRatio) * 0.5f, new Vector2(monsterSize.x * hpRatio, 0.11f), SMain.Inst.m_spriteWhite, Color.red);
				}
			}
		}

		// The cell range is the camera bounds, padded by one cell below the minimum and two past
		// the maximum (an exclusive bound), then clamped to the grid.
		int2 gridMin = new int2(Mathf.Max(0, Mathf.FloorToInt(G.m_camMin.x) - 1), Mathf.Max(0, Mathf.FloorToInt(G.m_camMin.y) - 1));
		int2 gridMax = new int2(Mathf.Min(G.m_gs.x, Mathf.FloorToInt(G.m_camMax.x) + 2), Mathf.Min(G.m_gs.y, Mathf.FloorToInt(G.m_camMax.y) + 2));
		for (int x = gridMin.x; x < gridMax.x; x++)
		{
			for (int y = gridMin.y; y < gridMax.y; y++)
			{
				CItem_Defense item;

				item = SWorld.Grid[x, y].GetContent() as CItem_Defense;
				if (item != null)
				{
					Vector2 itemSize;

					if (SWorld.Grid[x, y].m_contentHP == item.m_hpMax)
						continue;
					
					// The float cast makes this a fractional division.
					hpRatio = (float)SWorld.Grid[x, y].m_contentHP / item.m_hpMax;
					itemSize = Vector2.one;
					// The bar is centred on the one-unit cell and sits 0.1 above its top.
					Vector2 pos = new Vector2(x + 0.5f, y + itemSize.y + 0.1f);
					CMesh<CMeshSprite>.Get("Units").Draw(pos, new Vector2(itemSize.x + 0.04f, 0.15f), SMain.Inst.m_spriteWhite, Color.black);
					CMesh<CMeshSprite>.Get("Units").Draw(pos - Vector2.right * (itemSize.x - itemSize.x * hpRatio) * 0.5f, new Vector2(itemSize.x * hpRatio, 0.11f), SMain.Inst.m_spriteWhite, Color.red);
				}
			}
		}

		if (SItems.Inst.GetCloseActivableItemPos() != int2.negative && !SGame.Cinematic)
		{
			Vector2 pos;
			Vector2 pos2D;

			pos = SItems.Inst.GetCloseActivableItemPos();
			pos2D = SMisc.WorldToGuiPoint(pos);
			// The hint is drawn twice: a black copy, then a red copy offset by (-2, +2) on top of
			// it, giving a shadow. The pop texts below do the same.
			CMesh<CMeshText>.Get(this).DrawGui(SLoc.GetText("USE_TIPS"), pos2D, 24f, EAnchor.LowerLeft, Color.black, FontStyle.Normal, TextAlignment.Center);
			CMesh<CMeshText>.Get(this).DrawGui(SLoc.GetText("USE_TIPS"), new Vector2(pos2D.x - 2, pos2D.y + 2), 24f, EAnchor.LowerLeft, GColors.Get(GColors.Enum.Red), FontStyle.Normal, TextAlignment.Center);
		}

		// Pruning before drawing keeps each remaining text's progress within its lifetime.
		m_popTexts.RemoveAll(x => Time.time > x.m_startTime + m_popTextDuration);
		for(int t = 0; t < m_popTexts.Count; t++)
		{
			float spatialN;
			float alpha;
			Vector3 textPos;
			Vector2 textPos2D;
			Color color;

			spatialN = Mathf.Clamp01((Time.time - m_popTexts[t].m_startTime) / m_popTextDuration);
			// The text moves along a parabola. With speed (1, 5) and progress 0.5, the offset is
			// (0.5, 2.5 - 1.75) = (0.5, 0.75); at progress 1 it is (1, -2).
			textPos = m_popTexts[t].m_startPos + m_popTexts[t].m_speed * spatialN - 7.0f * spatialN * spatialN * Vector2.up;
			if (m_popTexts[t].m_type == PopTextType.Bonus)
			{
				// Bonus texts ignore the drift and the fall and rise straight up at 60% of their
				// vertical speed.
				textPos = m_popTexts[t].m_startPos + Vector2.up * m_popTexts[t].m_speed.y * spatialN * 0.6f;
			}
			// Alpha falls linearly from 2 at spawn to 0 at expiry and reaches 1 at the midpoint.
			alpha = 2.0f - 2.0f * spatialN;
			textPos2D = SMisc.WorldToGuiPoint(textPos);
			color = GetColorAlphaModified(new Color(0f, 0f, 0f, alpha));

			CMesh<CMeshText>.Get(this).DrawGui(m_popTexts[t].m_text, textPos2D, 30f, EAnchor.Center, color, FontStyle.Normal, TextAlignment.Center);

			// Craft has no case of its own, so it is drawn in white.
			switch (m_popTexts[t].m_type)
			{
				case PopTextType.Bonus:		color = new Color(0.0f, 0.7f, 0f, alpha); break;
				case PopTextType.Damage:	color = new Color(1.0f, 0f, 0f, alpha); break;
				case PopTextType.Shield:	color = new Color(0.0f, 0f, 1f, alpha); break;
				default:					color = new Color(1.0f, 1f, 1f, alpha); break;
			}
			color = GetColorAlphaModified(color);
			CMesh<CMeshText>.Get(this).DrawGui(m_popTexts[t].m_text, new Vector2(textPos2D.x - 2, textPos2D.y + 2), 30f, EAnchor.Center, color, FontStyle.Normal, TextAlignment.Center);
		}

		float shipMessageSinceStart = G.m_simuTime - m_shipTextStartTime;
		if (shipMessageSinceStart > 0f && shipMessageSinceStart < m_shipTextDuration)
		{
			// The message fades in over its first third of a second and out over its last. With a
			// duration of 2: t=0.1 gives 0.3, t=1 gives 1, and t=1.9 gives 0.3.
			float shipMessageAlpha = Mathf.Clamp01(shipMessageSinceStart * 3f) * Mathf.Clamp01((m_shipTextDuration - shipMessageSinceStart) * 3f);
			Vector2 popPos = SMisc.WorldToGuiPoint(GVars.m_shipPos);

			// The background is offset from the ship's GUI position, and its height is the wrapped
			// text height plus 27.
			Rect rcBack = new Rect(popPos.x - 30, popPos.y + 50, 360, m_shipTextHeight + 27);
			CMeshSprite.DrawGuiSpliced(this, false, rcBack, m_spShipMessages, new Color(1f, 1f, 1f, shipMessageAlpha));
			

			Vector2 textPos = new Vector2(rcBack.x + 0.5f * rcBack.width, rcBack.yMax - 5);
			CMesh<CMeshText>.Get(this).DrawGui(m_shipText, textPos, 20f, EAnchor.UpperCenter, new Color(0.3f, 0.3f, 0.3f, shipMessageAlpha), FontStyle.Normal, TextAlignment.Center);
		}
	}
}
