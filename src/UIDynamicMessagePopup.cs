using UnityEngine;

/// <summary>
/// The popup of a dynamic message: with bGiveRewards its gifts are queued for presenting, which starts when
/// the popup is closed ("close" or the back button).
/// </summary>
public class UIDynamicMessagePopup : MonoBehaviour
{
	private DynamicMessagingSystem.DynamicMessage m_Message;
	private ZEventBank m_EventBank;

	public DynamicMessagingSystem.DynamicMessage message
	{
		get { return m_Message; }
	}

	public void SetupData(DynamicMessagingSystem.DynamicMessage dm, bool bGiveRewards)
	{
		m_Message = dm;
		if (bGiveRewards && dm != null && UIGlobal.instance != null)
		{
			// Entries that failed to parse are nulls.
			foreach (GiftParameters gift in dm.GiftedItems)
			{
				if (gift != null)
				{
					UIGlobal.instance.EnqueueGift(gift);
				}
			}
		}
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
		string cmd = e.buttonZ.m_ClickCommand;
		if (cmd != "close" && cmd != UIGlobal.BACKBUTTON_COMMAND)
		{
			return;
		}
		UIDialog dialog = NGUITools.FindInParents<UIDialog>(gameObject);
		GameObject root = dialog != null ? dialog.gameObject : gameObject;
		if (e.dialog != null && e.dialog != dialog)
		{
			return;
		}
		if (DynamicMessagingSystem.instance != null)
		{
			DynamicMessagingSystem.instance.HideDynamicMessagePopup(root);
		}
		else
		{
			Destroy(root);
		}
		if (UIGlobal.instance != null)
		{
			UIGlobal.instance.ShowQueuedGifts();
		}
	}
}
