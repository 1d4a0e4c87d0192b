using UnityEngine;

/// <summary>
/// Screen singleton: Inst is the T component on a child of "_Screens", found even while inactive.
/// </summary>
public class SSingletonScreen<T> : SScreen where T : SSingletonScreen<T>
{
	private static T					m_inst			= null;

	public static T Inst
	{
		get
		{
			if (m_inst == null)
			{
				GameObject screens		= GameObject.Find("_Screens");
				if (screens != null)
				{
					for (int i = 0; i < screens.transform.childCount && m_inst == null; i++)
					{
						m_inst			= screens.transform.GetChild(i).GetComponent<T>();
					}
				}
			}
			return m_inst;
		}
	}
}
