/// <summary>
/// Plain singleton: Inst is created on first use; InitBase runs OnInit and marks the instance as anchored
/// (initialised). Updates are always called explicitly by SMain.
/// No public instance field here: GVars is saved by reflection over its public fields.
/// </summary>
public class SSingleton<T> where T : SSingleton<T>, new()
{
	private static T					m_inst			= null;
	private static bool					m_anchored		= false;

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

	public static bool IsAnchored
	{
		get { return m_anchored; }
	}

	//================================================================================
	//================================================================================
	public void InitBase()
	{
		m_anchored						= true;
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
