using UnityEngine;

/// <summary>
/// The game's button: NGUI's OnClick on its object raises a UIMessageEvent carrying the click command and
/// the button's data; the screens listening act on the command.
/// </summary>
public class UIButtonZ : MonoBehaviour
{
	public string m_ClickCommand;
	public string m_StringData;
	public int m_IntData;
	// The object the button acts for (an item slot, a row); the button's own object when left empty.
	public GameObject m_Owner;
	// Where the button sits, for the screens and analytics (a purchase id, a map location).
	public string m_ButtonLocation;

	void Awake()
	{
		if (m_Owner == null)
		{
			m_Owner = gameObject;
		}
	}

	void OnClick()
	{
		if (!UIGlobal.acceptsClicks)
		{
			return;
		}
		Click();
	}

	// Presses the button from code, as a click would but also while input is held.
	public void simulateClick()
	{
		Click();
	}

	void Click()
	{
		UIGlobal ui = UIGlobal.instance;
		// The back key goes through UIGlobal, which steps screens back and closes popups first.
		if (ui != null && this == ui.m_BackKey)
		{
			ui.Backbutton();
			return;
		}
		if (m_ClickCommand == UIGlobal.BACKBUTTON_COMMAND && ui != null && !ui.isBackbuttonEnabled)
		{
			return;
		}
		ZEventSystem.Raise(new UIMessageEvent(this, NGUITools.FindInParents<UIDialog>(gameObject)));
	}
}
