using System;
using System.Collections;
using System.Collections.Generic;
using Facebook.Unity;
using UnityEngine;

/// <summary>
/// The game's link to its Parse back end. On start it logs the player in with the account this
/// device made for itself (signing up on the first run), then syncs the saved data; a Facebook
/// login ties the player's account to the Facebook id, or takes the account already tied to it.
/// Server saves and cloud calls queue here and go out one at a time while logged in; a save
/// replaces a save that has not gone out yet.
/// </summary>
public class CParseWrapper : MonoBehaviour
{
	public enum EOperation
	{
		Login,
		SaveData,
		LoadData,
		CloudCall,
		Wallet,
	}

	const string USERNAME_KEY = "ParseUsername";
	const string PASSWORD_KEY = "ParsePassword";
	const float LOGIN_RETRY_SECONDS = 30f;

	class CloudCall
	{
		public string m_Function;
		public Hashtable m_Params;
		public int m_RetriesLeft;
		public Func<ZParseOperation, bool> m_Callback;
		public Action<bool> m_Done;
	}

	static CParseWrapper ms_Instance;

	ZParseUser m_User;
	Queue<CloudCall> m_CloudCalls = new Queue<CloudCall>();
	string m_PendingUserData;
	bool m_bBusy;
	bool m_bLoggingIn;
	bool m_bMerged;

	public static bool IsLoggedIn
	{
		get { return ms_Instance != null && ms_Instance.m_User != null; }
	}

	public static ZParseUser User
	{
		get { return ms_Instance != null ? ms_Instance.m_User : null; }
	}

	public static CParseWrapper instance
	{
		get { return ms_Instance; }
	}

	void Awake()
	{
		ms_Instance = this;
		ZEventSystem.AddListener<CParseMergeServerToLocalEvent>(OnMergeServerToLocal);
	}

	void OnDestroy()
	{
		ZEventSystem.RemoveListener<CParseMergeServerToLocalEvent>(OnMergeServerToLocal);
		if (ms_Instance == this)
		{
			ms_Instance = null;
			ZParse.SessionToken = null;
		}
	}

	IEnumerator Start()
	{
		while (m_User == null)
		{
			yield return StartCoroutine(crLogin());
			if (m_User == null)
			{
				yield return new WaitForSeconds(LOGIN_RETRY_SECONDS);
			}
		}
		yield return StartCoroutine(Sync.SyncCoroutine(null, false, true));
		zFriendFlixUser.ApplyPendingGiftCoins();
	}

	void Update()
	{
		if (m_User == null || m_bBusy)
		{
			return;
		}
		// Nothing goes up before Sync has merged the server's copy into the player's, nor while it
		// merges: a save sent then would replace the server's keys unmerged.
		if ((m_PendingUserData != null || m_User.HasChanges) && m_bMerged && !Sync.isSyncing)
		{
			StartCoroutine(crSaveData());
		}
		else if (m_CloudCalls.Count > 0)
		{
			StartCoroutine(crCloudCall(m_CloudCalls.Dequeue()));
		}
	}

	void OnMergeServerToLocal(CParseMergeServerToLocalEvent e)
	{
		m_bMerged = true;
	}

	#region Login

	public IEnumerator crLogin()
	{
		if (m_bLoggingIn || m_User != null)
		{
			yield break;
		}
		m_bLoggingIn = true;
		ZEventSystem.Raise(new CParseOperationBeginEvent(EOperation.Login));

		string sUsername = LocalSaveData.getString(USERNAME_KEY, string.Empty);
		string sPassword = LocalSaveData.getString(PASSWORD_KEY, string.Empty);
		bool bSignUp = string.IsNullOrEmpty(sUsername);
		if (bSignUp)
		{
			sUsername = Guid.NewGuid().ToString("N");
			sPassword = Guid.NewGuid().ToString("N");
		}

		// A player who logged in to Facebook is the user tied to that login (crLogInWithFacebook)
		// while Facebook keeps it.
		AccessToken oFacebook = zCurrentUser.instance.isConnected ? AccessToken.CurrentAccessToken : null;
		ZParseOperation oOp;
		if (oFacebook != null)
		{
			bSignUp = false;
			oOp = StartAuthDataOperation("POST", "users", FacebookAuthData(oFacebook));
		}
		else
		{
			oOp = new ZParseOperation();
			oOp.Timeout = 30f;
			oOp.AddParam("username", sUsername);
			oOp.AddParam("password", sPassword);
			oOp.Method = bSignUp ? "POST" : "GET";
			oOp.PartialURL = bSignUp ? "users" : "login";
			ZParse.AddOperation(oOp);
			oOp.Start();
		}
		while (!oOp.IsDone)
		{
			yield return null;
		}

		Hashtable oReply = oOp.Error == null ? oOp.ResultTable : null;
		if (oReply != null && oReply["sessionToken"] is string)
		{
			if (bSignUp)
			{
				LocalSaveData.setString(USERNAME_KEY, sUsername);
				LocalSaveData.setString(PASSWORD_KEY, sPassword);
				LocalSaveData.save();
			}
			ZParse.SessionToken = (string)oReply["sessionToken"];
			m_User = new ZParseUser(oReply);
		}
		else
		{
			Debug.Log("Parse login failed: " + oOp.Error);
		}
		m_bLoggingIn = false;
		ZEventSystem.Raise(new CParseOperationEvent(EOperation.Login, m_User != null));
	}

	/// <summary>
	/// Ties the player's Parse user to the Facebook login, once a Facebook login has been made.
	/// </summary>
	public static void LogInWithFacebook(AccessToken oToken)
	{
		if (ms_Instance != null && oToken != null)
		{
			ms_Instance.StartCoroutine(ms_Instance.crLogInWithFacebook(oToken));
		}
	}

	/// <summary>
	/// Links this device's user to the Facebook id. When another user already has that id (the
	/// player's account from another device), that user becomes the player's and Sync brings its
	/// saved data down, merged with this device's.
	/// </summary>
	IEnumerator crLogInWithFacebook(AccessToken oToken)
	{
		while (m_User == null || m_bBusy || Sync.isSyncing)
		{
			yield return null;
		}
		m_bBusy = true;
		ZEventSystem.Raise(new CParseOperationBeginEvent(EOperation.Login));
		Hashtable oAuthData = FacebookAuthData(oToken);
		ZParseOperation oOp = StartAuthDataOperation("PUT", "users/" + m_User.ObjectId, oAuthData);
		while (!oOp.IsDone)
		{
			yield return null;
		}
		bool bSwitched = false;
		if (oOp.Error != null)
		{
			oOp = StartAuthDataOperation("POST", "users", oAuthData);
			while (!oOp.IsDone)
			{
				yield return null;
			}
			Hashtable oReply = oOp.Error == null ? oOp.ResultTable : null;
			if (oReply != null && oReply["sessionToken"] is string)
			{
				ZParse.SessionToken = (string)oReply["sessionToken"];
				m_User = new ZParseUser(oReply);
				// The data waiting to go up was the device user's; Sync merges it into this user's.
				m_PendingUserData = null;
				bSwitched = true;
			}
		}
		Debug.Log(oOp.Error != null ? "Parse Facebook login failed: " + oOp.Error
			: (bSwitched ? "Parse: logged in to the user tied to Facebook id " : "Parse: the player's user is tied to Facebook id ") + oToken.UserId);
		m_bBusy = false;
		ZEventSystem.Raise(new CParseOperationEvent(EOperation.Login, oOp.Error == null));
		if (bSwitched)
		{
			yield return StartCoroutine(Sync.SyncCoroutine(null, false, true));
		}
	}

	static Hashtable FacebookAuthData(AccessToken oToken)
	{
		Hashtable oFacebook = new Hashtable();
		oFacebook["id"] = oToken.UserId;
		oFacebook["access_token"] = oToken.TokenString;
		oFacebook["expiration_date"] = oToken.ExpirationTime.ToString("o");
		Hashtable oAuthData = new Hashtable();
		oAuthData["facebook"] = oFacebook;
		return oAuthData;
	}

	static ZParseOperation StartAuthDataOperation(string sMethod, string sPartialURL, Hashtable oAuthData)
	{
		ZParseOperation oOp = new ZParseOperation();
		oOp.Timeout = 30f;
		oOp.Method = sMethod;
		oOp.PartialURL = sPartialURL;
		oOp.AddParam("authData", oAuthData);
		ZParse.AddOperation(oOp);
		oOp.Start();
		return oOp;
	}

	#endregion

	#region Saved data

	/// <summary>
	/// Queues the player's server copy to be written to the back end.
	/// </summary>
	public static void SaveUserData(string sUserDataJSON)
	{
		if (ms_Instance != null)
		{
			ms_Instance.m_PendingUserData = sUserDataJSON;
		}
	}

	/// <summary>
	/// Writes the queued server copy and any wallet changes together, now, and waits for the answer.
	/// </summary>
	public IEnumerator crSaveData()
	{
		if (m_User == null)
		{
			yield break;
		}
		while (m_bBusy)
		{
			yield return null;
		}
		m_bBusy = true;
		string sSent = m_PendingUserData;
		if (sSent != null)
		{
			m_User.Set("UserData", sSent);
		}
		m_PendingUserData = null;
		ZEventSystem.Raise(new CParseOperationBeginEvent(EOperation.SaveData));
		ZParseOperation oOp = m_User.SaveAsync();
		while (!oOp.IsDone)
		{
			yield return null;
		}
		if (oOp.Error != null && m_PendingUserData == null)
		{
			m_PendingUserData = sSent;
		}
		m_bBusy = false;
		ZEventSystem.Raise(new CParseOperationEvent(EOperation.SaveData, oOp.Error == null));
		lastSaveSucceeded = oOp.Error == null;
	}

	public bool lastSaveSucceeded { get; private set; }

	/// <summary>
	/// Saves or cloud calls are waiting or running.
	/// </summary>
	public bool hasPendingWork
	{
		get { return m_bBusy || m_PendingUserData != null || m_CloudCalls.Count > 0; }
	}

	/// <summary>
	/// Reads the player's user back from the back end (coins, saved data), keeping local changes not
	/// yet sent on top.
	/// </summary>
	public IEnumerator crFetchUser(Action<bool> fnDone)
	{
		if (m_User == null)
		{
			if (fnDone != null)
			{
				fnDone(false);
			}
			yield break;
		}
		ZParseOperation oOp = new ZParseOperation();
		oOp.Timeout = 30f;
		oOp.PartialURL = "users/me";
		ZParse.AddOperation(oOp);
		oOp.Start();
		while (!oOp.IsDone)
		{
			yield return null;
		}
		Hashtable oReply = oOp.Error == null ? oOp.ResultTable : null;
		if (oReply != null)
		{
			m_User.Refresh(oReply);
		}
		ZEventSystem.Raise(new CParseOperationEvent(EOperation.LoadData, oReply != null));
		if (fnDone != null)
		{
			fnDone(oReply != null);
		}
	}

	#endregion

	#region Cloud calls

	/// <summary>
	/// Queues a call of the back end's cloud function sFunction. fnCallback sees each answer and
	/// returns whether the call did its job; a false answer is tried again while retries are left.
	/// fnDone, when given, hears the final outcome.
	/// </summary>
	public static void QueueCloudCall(string sFunction, Hashtable oParams, int nRetries, Func<ZParseOperation, bool> fnCallback, Action<bool> fnDone)
	{
		CloudCall oCall = new CloudCall();
		oCall.m_Function = sFunction;
		oCall.m_Params = oParams ?? new Hashtable();
		oCall.m_RetriesLeft = nRetries;
		oCall.m_Callback = fnCallback;
		oCall.m_Done = fnDone;
		if (ms_Instance == null)
		{
			Debug.Log("Parse cloud call " + sFunction + " dropped: no back end link");
			if (fnDone != null)
			{
				fnDone(false);
			}
			return;
		}
		ms_Instance.m_CloudCalls.Enqueue(oCall);
	}

	public static ZParseOperation StartCloudCall(string sFunction, Hashtable oParams)
	{
		ZParseOperation oOp = new ZParseOperation();
		oOp.Timeout = 30f;
		oOp.Method = "POST";
		oOp.PartialURL = "functions/" + sFunction;
		if (oParams != null)
		{
			foreach (DictionaryEntry e in oParams)
			{
				oOp.AddParam((string)e.Key, e.Value);
			}
		}
		ZParse.AddOperation(oOp);
		oOp.Start();
		return oOp;
	}

	IEnumerator crCloudCall(CloudCall oCall)
	{
		m_bBusy = true;
		bool bSucceeded = false;
		while (true)
		{
			ZEventSystem.Raise(new CParseOperationBeginEvent(EOperation.CloudCall));
			ZParseOperation oOp = StartCloudCall(oCall.m_Function, oCall.m_Params);
			while (!oOp.IsDone)
			{
				yield return null;
			}
			bSucceeded = oCall.m_Callback != null ? oCall.m_Callback(oOp) : oOp.Error == null;
			ZEventSystem.Raise(new CParseOperationEvent(EOperation.CloudCall, bSucceeded));
			if (bSucceeded || oCall.m_RetriesLeft-- <= 0)
			{
				break;
			}
		}
		m_bBusy = false;
		if (oCall.m_Done != null)
		{
			oCall.m_Done(bSucceeded);
		}
	}

	#endregion
}
