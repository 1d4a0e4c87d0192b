// Stand-in for the Steam client API (Steamworks.NET SteamAPI): no Steam client here; signed in only when a test says so.
namespace Steamworks
{
	public static class SteamAPI
	{
		/// <summary>Whether a Steam client is signed in. False unless a test sets it.</summary>
		public static bool ClientSignedIn { get; set; }

		public static bool Init()
		{
			return ClientSignedIn;
		}
	}
}
