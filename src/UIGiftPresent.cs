using UnityEngine;

/// <summary>
/// The gift collect popup UIGlobal opens for each queued gift: it shows the gift, credits it when the player
/// collects (or closes without collecting), and closes when its animation has finished; its states
/// (GiftCollect) go collectible on Setup and collecting on collect.
/// </summary>
public class UIGiftPresent : MonoBehaviour
{
	public UILabel m_TitleLabel;
	public UIRewardConnector m_Reward;
	public GiftCollect_UIStates m_States;

	private GiftParameters m_Gift;
	private bool m_bAccepted;
	private bool m_bFinished;
	private bool m_bQuitting;

	void Awake()
	{
		if (m_States == null)
		{
			m_States = GetComponentInParent<GiftCollect_UIStates>();
		}
	}

	public void Setup(GiftParameters gift)
	{
		m_Gift = gift;
		m_bAccepted = false;
		m_bFinished = false;
		UIGlobal.setLabelTextSafe(m_TitleLabel, UIGlobal.Localize(gift.m_TitleKey));
		if (m_Reward != null)
		{
			m_Reward.Setup(gift.m_GiftType, gift.m_Quantity, true);
		}
		if (m_States != null)
		{
			m_States.ChangeState(GiftCollect.collectible, false);
		}
	}

	public void CollectStarted()
	{
		AcceptOnce();
		if (m_States != null)
		{
			m_States.ChangeState(GiftCollect.collecting, false);
		}
	}

	public void CloseClicked()
	{
		AcceptOnce();
		Finished();
	}

	public void Finished()
	{
		if (m_bFinished)
		{
			return;
		}
		m_bFinished = true;
		AcceptOnce();
		UIGlobal ui = UIGlobal.instance;
		UIDialog dialog = NGUITools.FindInParents<UIDialog>(gameObject);
		GameObject root = dialog != null ? dialog.gameObject : gameObject;
		if (ui != null && ui.topPopup() == root)
		{
			ui.removeModalDialog(root);
			ui.popPopup(true);
		}
		else if (dialog != null)
		{
			dialog.Close(true);
		}
		else
		{
			Destroy(root);
		}
	}

	// The game ending takes the popup away with its gift still to be collected (UIGlobal keeps it
	// in the saved data for the next start).
	void OnApplicationQuit()
	{
		m_bQuitting = true;
	}

	// A popup taken away by other means (the back key, a screen change) still gives its gift.
	void OnDestroy()
	{
		if (!m_bQuitting)
		{
			AcceptOnce();
		}
	}

	void AcceptOnce()
	{
		if (!m_bAccepted && m_Gift != null)
		{
			m_bAccepted = true;
			m_Gift.Accept();
		}
	}
}
