/*
 * Forwards stats to Steam user stats unless G.m_skipSteam is set. It also accumulates play time,
 * set as a stat once per real second and uploaded every 300 seconds.
 */
using UnityEngine;
using Steamworks;

public class SDataSteam : SSingleton<SDataSteam>
{
	public static void SetStat(string statName, int value)
	{
		if (!G.m_skipSteam)
			SteamUserStats.SetStat(statName, value);
	}

	public static void SetStat(string statName, float value)
	{
		if (!G.m_skipSteam)
			SteamUserStats.SetStat(statName, value);
	}


	public static void UploadStats()
	{
		if (!G.m_skipSteam)
			SteamUserStats.StoreStats();
	}


	float m_playTime;

	internal void IncreasePlayTime()
	{
		m_playTime += G.m_deltaTimeReal;

		// This fires only on frames where G.m_timeReal crosses a whole second, e.g. 4.98 to 5.01.
		// The nested test fires when it crosses a multiple of 300.
		if ((int)G.m_timeReal != (int)(G.m_timeReal - G.m_deltaTimeReal) && !G.m_skipSteam)
		{
			SteamUserStats.SetStat("time_played_hours", m_playTime);

			// auto upload stats every 5 min
			if ((int)(G.m_timeReal / 300) != (int)((G.m_timeReal - G.m_deltaTimeReal) / 300))
				UploadStats();
		}
	}


	#region events

	protected override void OnInit()
	{
		Callback<UserStatsReceived_t>.Create(OnUserStatsReceived);
	}


	/// <summary>
	/// Registered in OnInit; it seeds m_playTime from the stored stat so accumulation continues
	/// from there.
	/// </summary>
	private void OnUserStatsReceived(UserStatsReceived_t data)
	{
		int _prog = -1;
		SteamUserStats.GetStat("time_played_hours", out m_playTime);
		SteamUserStats.GetStat("progress", out _prog);
	}

	#endregion
}
