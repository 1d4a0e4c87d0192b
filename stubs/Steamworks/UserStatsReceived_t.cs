// Stand-in for the Steam client API (Steamworks.NET UserStatsReceived_t): the stats-received callback data, which the game does not read.
namespace Steamworks
{
	public struct UserStatsReceived_t
	{
	}
}
