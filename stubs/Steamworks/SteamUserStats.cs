// Stand-in for the Steam client API (Steamworks.NET SteamUserStats): the user's stats kept in memory.
using System.Collections.Generic;

namespace Steamworks
{
	public static class SteamUserStats
	{
		private static readonly Dictionary<string, int>		s_statsInt		= new Dictionary<string, int>();
		private static readonly Dictionary<string, float>	s_statsFloat	= new Dictionary<string, float>();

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

		/// <summary>Sends nothing: the stats stay in memory.</summary>
		public static bool StoreStats()
		{
			return SteamAPI.ClientSignedIn;
		}
	}
}
