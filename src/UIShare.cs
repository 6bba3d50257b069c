using System;
using System.Collections;
using UnityEngine;

/// <summary>
/// The share screen over a screenshot (a cutscene's, a level end's): its buttons send the share by
/// Facebook, email or text, "close" takes it away; a sent share or "close" moves a share scene's
/// stage on. LoginHelper logs the player in to Facebook before a share or request that needs it,
/// and waits for it with the busy dialog up meanwhile.
/// </summary>
public class UIShare : MonoBehaviour
{
	public enum ShareType
	{
		Unknown,
		Cutscene,
		LevelEnd
	}

	public class LoginHelper : IDisposable
	{
		public float m_TimeOut = 10f;

		bool m_bBusyShown;

		public IEnumerator Login()
		{
			if (zCurrentUser.instance.isLoggedIn())
			{
				yield break;
			}
			m_bBusyShown = true;
			ZEventSystem.Raise(new ShowBusyDialogEvent(true, true, true));
			zdkinit.instance.ConnectFacebook();
			float fEnd = Time.unscaledTime + m_TimeOut;
			while (!zCurrentUser.instance.isLoggedIn() && Time.unscaledTime < fEnd)
			{
				yield return null;
			}
			HideBusy();
		}

		void HideBusy()
		{
			if (m_bBusyShown)
			{
				m_bBusyShown = false;
				ZEventSystem.Raise(new ShowBusyDialogEvent(false, true, true));
			}
		}

		public void Dispose()
		{
			HideBusy();
		}
	}

	public ShareType m_ShareType = ShareType.Unknown;
	public string m_ShareName = "Unknown";
	public string m_Subject = "#Share_Subject";
	public string m_Message = "#Share_Message";

	[NonSerialized]
	public StageSet m_StageSet;
	[NonSerialized]
	public SocialShareText m_ShareText;

	private ShareScreenshotHelper m_Helper;
	private ZEventBank m_EventBank;

	public void SetupWithHelper(ShareScreenshotHelper helper)
	{
		m_Helper = helper;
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
		switch (e.buttonZ.m_ClickCommand)
		{
			case "share_facebook":
				Share(ShareMessageEvent.MsgType.facebook);
				break;
			case "share_email":
				Share(ShareMessageEvent.MsgType.email);
				break;
			case "share_sms":
				Share(ShareMessageEvent.MsgType.sms);
				break;
			case "close":
				MoveOn();
				Destroy(gameObject);
				break;
		}
	}

	void Share(ShareMessageEvent.MsgType eType)
	{
		// The scene's share text, where its keys exist, stands in for this screen's subject and message.
		SocialShareText text = new SocialShareText();
		text.shareName = m_Subject;
		text.shareDescription = m_Message;
		text.Override(m_ShareText);
		ZEventSystem.Raise(new ShareMessageEvent(m_ShareName, eType, null, UIGlobal.Localize(text.shareName), UIGlobal.Localize(text.shareDescription), text, OnShareDone, m_Helper != null, "", null, null, null, true, m_ShareType, m_ShareName));
	}

	void OnShareDone(bool bSuccess, string sResult)
	{
		if (bSuccess)
		{
			MoveOn();
		}
	}

	// A share scene's stage moves on once its share screen is done with.
	void MoveOn()
	{
		if (m_StageSet != null)
		{
			m_StageSet.Next();
		}
	}
}
