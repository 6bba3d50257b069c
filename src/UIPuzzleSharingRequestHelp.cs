using UnityEngine;

/// <summary>
/// The request-help popup shown after a lost level: "ask friends" closes it and asks friends for help
/// with that level (the help request's login and friends popup); "cancel" closes it.
/// </summary>
public class UIPuzzleSharingRequestHelp : MonoBehaviour
{
	public UILabel m_MessageLabel;

	private int m_nLevel;
	private ZEventBank m_EventBank;

	void Start()
	{
		// The level just lost.
		m_nLevel = Game.Get.selected.level;
		UIGlobal.setLabelTextSafe(m_MessageLabel, UIGlobal.Localize("#puzzle_share_ask_help", m_nLevel));
	}

	void OnEnable()
	{
		m_EventBank = new ZEventBank(ZEventBank.Listener<UIMessageEvent>(OnUIMessageEvent));
	}

	void OnDisable()
	{
		m_EventBank.RemoveAll();
	}

	void OnUIMessageEvent(UIMessageEvent e)
	{
		if (e.buttonZ == null || NGUITools.FindInParents<UIPuzzleSharingRequestHelp>(e.buttonZ.gameObject) != this)
		{
			return;
		}
		switch (e.buttonZ.m_ClickCommand)
		{
			case "ask friends":
				PuzzleSharingManager.HidePopup();
				PuzzleSharingManager.get.StartCoroutine(PuzzleSharingManager.BuildPuzzleHelpRequest(m_nLevel, false).crStartRequest(null, null));
				break;
			case "cancel":
			case UIGlobal.BACKBUTTON_COMMAND:
				PuzzleSharingManager.HidePopup();
				break;
		}
	}
}
