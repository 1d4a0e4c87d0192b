using System.Text;

/// <summary>
/// GUI text with change detection: IsModified(key) tells whether the key changed since the last
/// call (and stores it), so the text is rebuilt only then.
/// </summary>
public class CString
{
	private readonly StringBuilder	m_builder		= new StringBuilder();
	private string					m_str			= string.Empty;
	private object					m_lastKey		= null;

	public string Str
	{
		get { return m_str; }
	}

	public void Set(params object[] parts)
	{
		m_builder.Length = 0;
		for (int i = 0; i < parts.Length; i++)
		{
			m_builder.Append(parts[i]);
		}
		m_str = m_builder.ToString();
	}

	public bool IsModified(object key)
	{
		if (Equals(key, m_lastKey))
			return false;
		m_lastKey = key;
		return true;
	}

	public bool IsEmpty()
	{
		return string.IsNullOrEmpty(m_str);
	}
}
