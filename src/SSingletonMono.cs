using UnityEngine;

/// <summary>
/// MonoBehaviour singleton: Inst is the component of type T found in the scene.
/// </summary>
public class SSingletonMono<T> : MonoBehaviour where T : SSingletonMono<T>
{
	private static T					m_inst			= null;

	public static T Inst
	{
		get
		{
			if (m_inst == null)
			{
				T[] found				= Object.FindObjectsOfType<T>();
				m_inst					= found.Length > 0 ? found[0] : null;
			}
			return m_inst;
		}
	}
}
