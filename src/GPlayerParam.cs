/// <summary>
/// Player parameters. Difficulty values are saved (GVars.m_difficulty) and index the 4-entry
/// difficulty arrays of G (Peaceful uses index 0).
/// </summary>
public class GPlayerParam
{
	public enum Difficulty
	{
		Peaceful	= -1,
		Easy		= 0,
		Normal		= 1,
		Hard		= 2,
		Brutal		= 3,
	}
}
