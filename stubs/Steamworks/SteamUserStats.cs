// Stand-in for the Steam client API (Steamworks.NET SteamUserStats): the user's stats kept in memory.
using System.Collections.Generic;

namespace Steamworks
{
	public static class SteamUserStats
	{
		private static readonly Dictionary<string, int>		s_statsInt		= new Dictionary<string, int>();
		private static readonly Dictionary<string, float>	s_statsFloat	= new Dictionary<string, float>();
		private static readonly Dictionary<string, int>		s_storedInt		= new Dictionary<string, int>();
		private static readonly Dictionary<string, float>	s_storedFloat	= new Dictionary<string, float>();
		private static bool									s_requested		= false;

		public static bool SetStat(string pchName, int nData)
		{
			if (!SteamAPI.ClientSignedIn)
				return false;
			s_statsInt[pchName] = nData;
			return true;
		}

		public static bool SetStat(string pchName, float fData)
		{
			if (!SteamAPI.ClientSignedIn)
				return false;
			s_statsFloat[pchName] = fData;
			return true;
		}

		public static bool GetStat(string pchName, out int pData)
		{
			bool found = s_statsInt.TryGetValue(pchName, out pData);
			return SteamAPI.ClientSignedIn && found;
		}

		public static bool GetStat(string pchName, out float pData)
		{
			bool found = s_statsFloat.TryGetValue(pchName, out pData);
			return SteamAPI.ClientSignedIn && found;
		}

		/// <summary>Keeps the stats set so far as the user's stored stats.</summary>
		public static bool StoreStats()
		{
			if (!SteamAPI.ClientSignedIn)
				return false;
			Copy(s_statsInt, s_storedInt);
			Copy(s_statsFloat, s_storedFloat);
			return true;
		}

		/// <summary>
		/// Asks for the stats; on the next SteamAPI.RunCallbacks the stored stats replace the ones set
		/// since, and the UserStatsReceived_t callbacks run.
		/// </summary>
		public static bool RequestCurrentStats()
		{
			s_requested = SteamAPI.ClientSignedIn;
			return s_requested;
		}

		internal static void DispatchIfReceived()
		{
			if (!s_requested)
				return;
			s_requested = false;
			Copy(s_storedInt, s_statsInt);
			Copy(s_storedFloat, s_statsFloat);
			Callback<UserStatsReceived_t>.Dispatch(default(UserStatsReceived_t));
		}

		static void Copy<T>(Dictionary<string, T> from, Dictionary<string, T> to)
		{
			to.Clear();
			foreach (KeyValuePair<string, T> kv in from)
				to[kv.Key] = kv.Value;
		}
	}
}
