// Stand-in for the Steam client API (Steamworks.NET UserStatsReceived_t): the stats-received callback data.
namespace Steamworks
{
	public struct UserStatsReceived_t
	{
		public ulong	m_nGameID;
		public EResult	m_eResult;
	}

	public enum EResult
	{
		k_EResultOK		= 1,
		k_EResultFail	= 2,
	}
}
