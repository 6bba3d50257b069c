using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using DeviceBackend;

/// <summary>
/// Sends the shares that ShareMessageEvent asks for. A share that takes a screenshot shoots the
/// share scene's ShareScreenshotHelper (its camera and corners) first; then the picture goes with
/// the message to Facebook as a photo post (logging in first if need be), or to the device's mail
/// or messages. The event's callback hears whether it went out.
/// </summary>
public class ShareManager : MonoBehaviour
{
	private ZEventBank m_EventBank;

	void OnEnable()
	{
		m_EventBank = new ZEventBank(ZEventBank.Listener<ShareMessageEvent>(OnShareMessageEvent));
	}

	void OnDisable()
	{
		m_EventBank.RemoveAll();
	}

	void OnShareMessageEvent(ShareMessageEvent e)
	{
		StartCoroutine(crShare(e));
	}

	IEnumerator crShare(ShareMessageEvent e)
	{
		Texture2D picture = null;
		if (e.m_TakeScreenshot)
		{
			bool bShot = false;
			ShareScreenshotHelper helper = FindObjectOfType<ShareScreenshotHelper>();
			List<SharePhotoTag> tags = helper != null ? helper.FacebookFriendTags : null;
			PhotoUtils.Get.makeScreenshotTextureCR(tags, delegate(Texture2D texture, List<SharePhotoTag> oTags)
			{
				picture = texture;
				bShot = true;
				if (e.m_ScreenshotFinishedCallback != null)
				{
					e.m_ScreenshotFinishedCallback(texture, oTags);
				}
			}, e.m_CustomScreenShotInfo ?? CalcScreenShotInfo(helper));
			while (!bShot)
			{
				yield return null;
			}
		}

		bool bSuccess = false;
		string sResult = null;
		switch (e.m_eType)
		{
			case ShareMessageEvent.MsgType.facebook:
				using (var oLoginHelper = new UIShare.LoginHelper())
				{
					yield return StartCoroutine(oLoginHelper.Login());
				}
				ZFacebook.PostPhoto(e.m_Msg, picture, delegate(bool bPosted, string sPostID)
				{
					bSuccess = bPosted;
					sResult = sPostID;
				});
				break;
			case ShareMessageEvent.MsgType.email:
				sResult = DeviceMessages.instance.Send("mail", e.m_To, e.m_Subject, e.m_Msg, picture);
				bSuccess = true;
				break;
			case ShareMessageEvent.MsgType.sms:
				sResult = DeviceMessages.instance.Send("text", e.m_To, null, e.m_Msg, picture);
				bSuccess = true;
				break;
		}
		Debug.Log("ShareManager: " + e.m_eType + " share of " + e.m_ShareName + (bSuccess ? " sent (" + sResult + ")" : " not sent"));
		if (e.m_Callback != null)
		{
			e.m_Callback(bSuccess, sResult);
		}
	}

	// The helper's shot: through its camera, framed by its corners.
	static PhotoUtils.CustomScreenShotInfo CalcScreenShotInfo(ShareScreenshotHelper helper)
	{
		PhotoUtils.CustomScreenShotInfo info = new PhotoUtils.CustomScreenShotInfo();
		if (helper != null)
		{
			info.m_Camera = helper.m_Camera;
			info.m_fDesiredAspectRatio = helper.m_DesiredAspectRatio;
			Transform tTopLeft = helper.GetTopLeftCorner();
			Transform tBottomRight = helper.GetBottomRightCorner();
			if (tTopLeft != null && tBottomRight != null)
			{
				info.m_WorldSpaceTopLeft = tTopLeft.position;
				info.m_WorldSpaceBottomRight = tBottomRight.position;
				info.m_WorldSpaceDefined = true;
			}
		}
		return info;
	}
}
