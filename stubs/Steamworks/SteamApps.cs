// Stand-in for the Steam client API (Steamworks.NET SteamApps): fixed harmless values.
namespace Steamworks
{
	public static class SteamApps
	{
		public static bool GetCurrentBetaName(out string pchName, int cchNameBufferSize)
		{
			pchName = "public";
			return false;
		}

		public static int GetAppBuildId()
		{
			return 1;
		}

		public static string GetCurrentGameLanguage()
		{
			return "english";
		}
	}
}
