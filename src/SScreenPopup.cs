using UnityEngine;

/// <summary>
/// Modal message with one or two buttons. A button closes it and passes its index (0 for the
/// first, 1 for the second) to the callback given to Show. Escape answers with the last button.
/// </summary>
public class SScreenPopup : SSingletonScreen<SScreenPopup>
{
	public CGuiPanel m_btPanel = new CGuiPanel { m_width = 1000, m_height = 420 };
	public CGuiText m_txtText = new CGuiText { m_y = 60, m_textSize = 30, m_wordWrapWidth = 900 };
	public CGuiButton m_bt1 = new CGuiButton { m_y = -120 };
	public CGuiButton m_bt2 = new CGuiButton { m_x = 200, m_y = -120 };

	private System.Action<int> m_callback;
	private string m_textId;
	private bool m_forceRegenDynamic;
	private object m_arg1;
	private object m_arg2;

	/// <summary>
	/// The text comes from textId with the arguments, as SLoc.GetText takes them; a null
	/// button2TextId shows a single button.
	/// </summary>
	public void Show(System.Action<int> callback, string textId, string button1TextId, string button2TextId, bool forceRegenDynamic = false, object arg1 = null, object arg2 = null)
	{
		m_callback = callback;
		m_textId = textId;
		m_forceRegenDynamic = forceRegenDynamic;
		m_arg1 = arg1;
		m_arg2 = arg2;

		m_bt1.m_textId = button1TextId;
		m_bt1.m_x = button2TextId != null ? -200 : 0;
		m_bt2.m_textId = button2TextId != null ? button2TextId : string.Empty;
		m_bt2.SetVisible(button2TextId != null);
		Activate();
	}

	protected override void OnActivate()
	{
		if (m_textId != null)
			m_txtText.SetText(SLoc.GetText(m_textId, m_forceRegenDynamic, m_arg1, m_arg2));
		base.OnActivate();
	}

	protected override void OnUpdate()
	{
		if (IsInputLocked())
			return;
		if (m_bt1.IsClicked())
			Close(0);
		else if (m_bt2.IsVisible() && m_bt2.IsClicked())
			Close(1);
		else if (SInputs.IsEscapePressedInScreen(this))
			Close(m_bt2.IsVisible() ? 1 : 0);
	}

	private void Close(int button)
	{
		Deactivate();
		// Cleared first, since the callback may show another popup
		System.Action<int> callback = m_callback;
		m_callback = null;
		if (callback != null)
			callback(button);
	}
}
