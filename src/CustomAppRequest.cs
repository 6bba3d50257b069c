using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using Wellezo.Core.Util;
using Facebook.Unity;
using Wellezo.Dravalin.Services.Auth;
using Wellezo.Dravalin.Services.Common;

public partial class CustomAppRequest
{
	/* Key elements for an app request */
	public string title;
	public string msg;
	public string objectID;

	public OGActionType actionType;
	public Dictionary<string, object> requestData;
	public bool allFriends;
	public delegate void CustomAppRequestCallback(int nRequests, CustomAppRequest request);
	public CustomAppRequestCallback callback; // Support for the generic callback definition to signal success/failure.

	public delegate void LoginFailedCallback();
	public delegate void RequestUIFinishedCallback(); // Added to support successful/failed completion of the custom request UI.

	public List<string> FacebookIDs { get; private set; }

	/* Initializer for new object. */
	public CustomAppRequest()
	{
		/* By default all friends requests is off */
		this.requestData = new Dictionary<string, object>();
	}

	/// <summary>
	/// Returns one ID per user, in the same order; a user with no stored Facebook ID yields an
	/// empty string rather than being skipped. A null or empty list gives a new empty list, never
	/// null.
	/// </summary>
	private List<string> GetFacebookIDs(List<zUser> users)
	{
		if (users != null && users.Count > 0)
		{
			List<string> fbs = new List<string>(users.Count);
			for (int n = 0; n < users.Count; n++)
			{
				/* Get the Facebook ID */
				string fb = users[n].getString(zUser.data.FacebookId, string.Empty, UserDataStore.LocalAndServer);
				fbs.Add(fb);
			}
			return fbs;
		}
		return new List<string>();
	}

	/* Handles all of puzzle sharing logic for setting up a custom request. */
	public virtual IEnumerator crStartRequest(RequestUIFinishedCallback finishedCallback, LoginFailedCallback loginFailedCallback, UIGlobal.RequiredPopupTypes requiredReturnFromLogin = UIGlobal.RequiredPopupTypes.none)
	{
		/* First the user needs to be logged in to be able to send requests */
		if (!zCurrentUser.instance.isLoggedIn())
		{
			// On low-memory devices the game switches to the login state instead of logging in
			// here, and the request is dropped; the popup type is stored so the map can reopen it
			// on return.
			if (zApplication.isLowMemoryDevice)
			{
				UIGlobal.m_RequirePopupOnReturnToMap = requiredReturnFromLogin;
				ZEventSystem.Raise(new GameRequestStateEvent(Game.eStates.login, Game.eStates.map));
				yield break;
			}
			else
			{
				using (UIShare.LoginHelper oLoginHelper = new UIShare.LoginHelper())
				{
					yield return PuzzleSharingManager.get.StartCoroutine(oLoginHelper.Login());
				}
			}
		}
		/* Only add a request if it succeeded */ 
		if (zCurrentUser.instance.isLoggedIn())
		{
			// Waits until the login reward is no longer shown so the friends popup is not shown
			// over it.
			while (Login.m_DisplayingLoginReward)
			{
				yield return null;
			}
			
			GameObject oFriendsObject = PuzzleSharingManager.ShowPopup(Resources.Load(PuzzleSharingManager.get.m_config.askFriendsPopup) as GameObject);
			if (oFriendsObject != null)
			{
				UIInviteFriends oScript = oFriendsObject.GetComponentInChildren<UIInviteFriends>();
				if (oScript != null)
				{
					oFriendsObject.SetActive(true);

					/* If it is created we need to set it up with our custom request information. */
					oScript.SetupCustom(this);
				}

				/* Wait for it to destroy it self when it is complete. */
				while (oFriendsObject != null)
				{
					yield return null;
				}
				
				/* If we successfully closed the request UI then call the success callback. */
				if (finishedCallback != null)
				{
					finishedCallback();
				}
			}
			/* Notification for success/failure.*/
			else if (finishedCallback != null)
			{
				finishedCallback();
			}
		}
		else if (loginFailedCallback != null)
		{
			loginFailedCallback();
		}
	}

	public static void FetchRequests(zCurrentUser.retrieveMessagesCallback callback)
	{
		zFriendFlixUser.instance.StartCoroutine(FetchRequestsCR(callback));
	}

	private static IEnumerator FetchRequestsCR(zCurrentUser.retrieveMessagesCallback callback)
	{
		List<Dictionary<string, object>> oResultsList = null;

		ZStorage.ZOperation oOp = ZStorage.FetchMessages();
		while (!oOp.IsDone)
		{
			yield return null;
		}

		if (string.IsNullOrEmpty(oOp.Error) && !string.IsNullOrEmpty(oOp.Messages))
		{
			// The message string ends in one trailing character; it is removed and the rest
			// wrapped in brackets to form a JSON array, e.g. "{a},{b}," becomes "[{a},{b}]".
			string oMessagesArrayString = "[" + oOp.Messages.Remove(oOp.Messages.Length - 1) + "]";
			ArrayList oMessagesArray = ZMiniJSON.Decode(oMessagesArrayString, ZMiniJSON.EJSONNumberDecoding.eDecodeAsDouble) as ArrayList;
			// A decode failure ends the coroutine without invoking the callback.
			if (oMessagesArray == null)
				yield break;
			
			oResultsList = new List<Dictionary<string, object>>();

			for (int i = 0; i < oMessagesArray.Count; ++i)
			{
				Hashtable oData = oMessagesArray[i] as Hashtable;
				if (oData != null)
				{
					Dictionary<string, object> oRequest = new Dictionary<string, object>();
					oRequest.Add("from", oData["From"]);
					// Both timestamps are the fetch time on this device, not the send time.
					oRequest.Add("created_time", DateTime.Now.ToString(FBUtil.GetDateFormat()));
					oRequest.Add("date", DateTime.Now.ToString(FBUtil.GetDateFormat()));
					oRequest.Add("message", oData["Message"]);
					oRequest.Add("name", oData["Name"]);
					oRequest.Add("data", oData);
					oResultsList.Add(oRequest);
				}
			}
		}

		// The callback receives null when the fetch failed or returned no messages, and the flag
		// passed is always true.
		if (callback != null) {
			callback(oResultsList, true);
		}
	}

	public virtual void SendRequest(List<zUser> pSendList, zCurrentUser.facebookSendAppRequestCallback callback)
	{
		SendRequest(GetFacebookIDs(pSendList), callback);
	}

	/// <summary>
	/// Offline, both the caller's callback and the request's own callback are told of failure with
	/// a zero count, and FacebookIDs is left unchanged.
	/// </summary>
	public virtual void SendRequest(List<string> facebookFriendIds, zCurrentUser.facebookSendAppRequestCallback callback)
	{
		if (!dravalinUtils.IsOnline)
		{
			/* Notify that this failed due to no internet availability */
			if (callback != null)
			{	
				callback.Invoke(false, 0, "offline");
			}

			/* Notify that this failed due to no internet availability */
			if (this.callback != null)
			{	
				this.callback(0, this);
			}

			return;
		}

		// Kept so callers can see who the latest request went to.
		FacebookIDs = facebookFriendIds;

		/* In order to send a custom request we must look for all of the required fields and add them to the request */
		zCurrentUser.instance.sendFacebookAppRequests(title, msg, actionType, objectID, requestData, facebookFriendIds, callback);
	}

	public virtual void SendRequestThroughMessages(List<zUser> pSendList, zCurrentUser.facebookSendAppRequestCallback callback)
	{
		SendRequestThroughMessages(GetFacebookIDs(pSendList), callback);
	}
	/// <summary>
	/// Same offline rule as SendRequest. The cloud call reports success as a single request,
	/// whatever the number of recipients.
	/// </summary>
	public virtual void SendRequestThroughMessages(List<string> facebookFriendIds, zCurrentUser.facebookSendAppRequestCallback callback)
	{
		if (!dravalinUtils.IsOnline)
		{
			/* Notify that this failed due to no internet availability */
			if (callback != null)
			{	
				callback.Invoke(false, 0, "offline");
			}

			/* Notify that this failed due to no internet availability */
			if (this.callback != null)
			{	
				this.callback(0, this);
			}

			return;
		}

		FacebookIDs = facebookFriendIds;

		/* In order to send a custom request we must look for all of the required fields and add them to the request */
		ArrayList oFacebookIDs = new ArrayList(facebookFriendIds);
		// Starts from a copy of requestData, so the sender fields below overwrite any keys of the
		// same name.
		Hashtable oAppRequest = new Hashtable(requestData);
		oAppRequest["From"] = zCurrentUser.instance.getString(zUser.data.FacebookId, string.Empty, UserDataStore.LocalAndServer);
		oAppRequest["Title"] = title;
		oAppRequest["Message"] = msg;
		oAppRequest["Name"] = zCurrentUser.instance.getString(zUser.data.FirstName, string.Empty, UserDataStore.LocalAndServer);

		Hashtable oData = new Hashtable();
		oData.Add("FacebookIDs", oFacebookIDs);
		oData.Add("AppRequest", oAppRequest);
		CParseWrapper.QueueCloudCall("addAppRequestToMessages", oData, 0, delegate (ZParseOperation r) {

			bool bResult = true;
            if (r.Error != null) 
			{
				if (callback != null)
				{
					callback(false, 0, r.Error);
				}

				/* Notify that this failed */
				if (this.callback != null)
				{	
					this.callback(0, this);
				}

				bResult = false;
            }
            else
            {
				if (callback != null)
				{
					callback(true, 1, r.Result);
				}

				if (this.callback != null)
				{	
					this.callback(1, this);
				}
            }
            
			return bResult;
		}, null);

		// Runs alongside the queued cloud call; nothing here orders the two.
		zFriendFlixUser.instance.StartCoroutine(SendRequestThroughMessagesCR(oAppRequest, facebookFriendIds));
	}
}
