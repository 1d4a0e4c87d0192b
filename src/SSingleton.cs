/// <summary>
/// Plain singleton: Inst is created on first use; InitBase runs OnInit. Updates are always called explicitly by SMain.
/// No public instance field here: GVars is saved by reflection over its public fields.
/// </summary>
public class SSingleton<T> where T : SSingleton<T>, new()
{
	private static T					m_inst			= null;

	public static T Inst
	{
		get
		{
			if (m_inst == null)
			{
				m_inst					= new T();
			}
			return m_inst;
		}
	}

	//================================================================================
	//================================================================================
	public void InitBase()
	{
		OnInit();
	}

	public void UpdateBase()
	{
		OnUpdate();
	}

	public void UpdateSimuBase()
	{
		OnUpdateSimu();
	}

	//================================================================================
	//================================================================================
	protected virtual void OnInit()
	{
	}
	protected virtual void OnUpdate()
	{
	}
	protected virtual void OnUpdateSimu()
	{
	}
}
