/// <summary>
/// Saved game variables. SDataSave writes every public field by reflection (name, type name,
/// value): all must stay public static, serialisable, and keep their names and types.
/// </summary>
public class GVars : SSingleton<GVars>
{
	public static double	m_simuTimeD					= 0;
	public static float		m_clock						= 0;
	public static int		m_difficulty				= (int)GPlayerParam.Difficulty.Normal;
	public static int		m_nbNightsSurvived			= -1;
	public static int		m_autoBuilderLevelBuilt		= 0;
	public static int		m_shipAiStepId				= 0;
	public static int2		m_shipPos					= int2.negative;
	public static bool		m_brokenHeart				= false;
	public static float		m_eruptionTime				= 0;
	public static float		m_eruptionStartPressure		= 0;
	public static int		m_seed						= 0;
	public static string	m_lastSaveDate				= null;
	public static bool		monsterT2AlreadyHit			= false;
}
