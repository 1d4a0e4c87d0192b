// Stand-in for the Steam client API (Steamworks.NET SteamFriends): fixed persona name.
namespace Steamworks
{
	public static class SteamFriends
	{
		public static string GetPersonaName()
		{
			return "Player";
		}
	}
}
