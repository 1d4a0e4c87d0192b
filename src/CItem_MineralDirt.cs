/// <summary>
/// A mineral that is always replaceable and can carry grass life conditions, which default to null.
/// </summary>
public class CItem_MineralDirt : CItem_Mineral
{

	public CLifeConditions m_grassConditions;
	
	public CItem_MineralDirt( ushort id, CTile tile, CTile tileIcon, ushort hpMax, uint mainColor, CSurface surface, CLifeConditions grassConditions = null ) : base( id, tile, tileIcon, hpMax, mainColor, surface, true )
	{
		m_grassConditions = grassConditions;
	}

}
