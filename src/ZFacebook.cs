using System;
using System.Collections;
using System.Collections.Generic;
using Facebook.Unity;
using FacebookBackend;
using UnityEngine;

/// <summary>
/// The game's door to Facebook: init, login and logout, the player's friends and the app requests
/// sent between them. Answers are given as the Graph API gives them: dictionaries with "id",
/// "name", "first_name" for users, and "id", "from" {id, name}, "message", "data", "created_time"
/// for requests.
/// </summary>
public static class ZFacebook
{
	public delegate void GraphListCallback(List<Dictionary<string, object>> oResults);
	public delegate void AppRequestCallback(bool bSuccess, string sRequestID, List<string> oTo);

	public static string AppId { get; private set; }

	public static bool IsInitialized { get; private set; }

	public static bool IsLoggedIn
	{
		get { return AccessToken.CurrentAccessToken != null && AccessToken.CurrentAccessToken.ExpirationTime > DateTime.UtcNow; }
	}

	/// <summary>
	/// The logged-in player's Facebook id, null while logged out.
	/// </summary>
	public static string UserId
	{
		get { return IsLoggedIn ? AccessToken.CurrentAccessToken.UserId : null; }
	}

	/// <summary>
	/// Raised after a login (true) or logout (false).
	/// </summary>
	public static event Action<bool> LoginChanged;

	/// <summary>
	/// Picks up the login kept on the device from an earlier run.
	/// </summary>
	public static void Init(string sAppId, Action onInitComplete)
	{
		AppId = sAppId;
		string sToken;
		string sUserId;
		DateTime oExpires;
		if (FacebookServer.instance.TryGetDeviceLogin(out sToken, out sUserId, out oExpires))
		{
			AccessToken.CurrentAccessToken = new AccessToken(sToken, sUserId, oExpires, null, DateTime.UtcNow);
		}
		else
		{
			AccessToken.CurrentAccessToken = null;
		}
		IsInitialized = true;
		if (onInitComplete != null)
		{
			onInitComplete();
		}
	}

	public static void Login(IEnumerable<string> oPermissions, Action<bool> callback)
	{
		if (!IsInitialized)
		{
			Debug.LogError("ZFacebook: Login before Init");
			if (callback != null)
			{
				callback(false);
			}
			return;
		}
		DateTime oExpires;
		string sToken = FacebookServer.instance.LogIn(AppId, oPermissions, out oExpires);
		string sUserId = FacebookServer.instance.UserOfToken(sToken);
		AccessToken.CurrentAccessToken = sUserId != null ? new AccessToken(sToken, sUserId, oExpires, oPermissions, DateTime.UtcNow) : null;
		bool bLoggedIn = IsLoggedIn;
		if (bLoggedIn && LoginChanged != null)
		{
			LoginChanged(true);
		}
		if (callback != null)
		{
			callback(bLoggedIn);
		}
	}

	public static void Logout()
	{
		bool bWasLoggedIn = IsLoggedIn;
		FacebookServer.instance.LogOut();
		AccessToken.CurrentAccessToken = null;
		if (bWasLoggedIn && LoginChanged != null)
		{
			LoginChanged(false);
		}
	}

	/// <summary>
	/// The logged-in player's own fields, null while logged out.
	/// </summary>
	public static Dictionary<string, object> GetMe()
	{
		return IsLoggedIn ? ToDictionary(FacebookServer.instance.GetUser(Token, UserId)) : null;
	}

	/// <summary>
	/// The player's friends; null while logged out.
	/// </summary>
	public static void GetFriends(GraphListCallback callback)
	{
		ArrayList oFriends = IsLoggedIn ? FacebookServer.instance.GetFriends(Token) : null;
		callback(ToList(oFriends));
	}

	/// <summary>
	/// Sends one request to each friend given; the callback gets the request id and the friends
	/// it reached, or false when none was reached (logged out, or no friend among them).
	/// </summary>
	public static void SendAppRequest(string sTitle, string sMessage, OGActionType? eActionType, string sObjectID, IEnumerable<string> oTo, string sData, AppRequestCallback callback)
	{
		List<string> oReached = new List<string>();
		string sRequestID = null;
		if (IsLoggedIn && oTo != null)
		{
			sRequestID = FacebookServer.instance.SendRequest(Token, oTo, sTitle, sMessage, sData, sObjectID, eActionType.HasValue ? eActionType.Value.ToString() : null, oReached);
		}
		if (callback != null)
		{
			callback(sRequestID != null, sRequestID, oReached);
		}
	}

	/// <summary>
	/// The requests waiting for the player, oldest first; null while logged out.
	/// </summary>
	public static void GetAppRequests(GraphListCallback callback)
	{
		ArrayList oRequests = IsLoggedIn ? FacebookServer.instance.GetRequests(Token) : null;
		callback(ToList(oRequests));
	}

	/// <summary>
	/// Posts the picture with its message to the player's photos; the callback gets the post id,
	/// or false while logged out.
	/// </summary>
	public static void PostPhoto(string sMessage, Texture2D oPicture, Action<bool, string> callback)
	{
		string sPostID = IsLoggedIn ? FacebookServer.instance.PostPhoto(Token, sMessage, oPicture != null ? oPicture.width : 0, oPicture != null ? oPicture.height : 0) : null;
		if (callback != null)
		{
			callback(sPostID != null, sPostID);
		}
	}

	public static bool DeleteAppRequest(string sRequestID)
	{
		return IsLoggedIn && FacebookServer.instance.DeleteRequest(Token, sRequestID);
	}

	private static string Token
	{
		get { return AccessToken.CurrentAccessToken.TokenString; }
	}

	private static List<Dictionary<string, object>> ToList(ArrayList oItems)
	{
		if (oItems == null)
		{
			return null;
		}
		List<Dictionary<string, object>> oList = new List<Dictionary<string, object>>(oItems.Count);
		foreach (object oItem in oItems)
		{
			oList.Add(ToDictionary(oItem as Hashtable));
		}
		return oList;
	}

	private static Dictionary<string, object> ToDictionary(Hashtable oTable)
	{
		if (oTable == null)
		{
			return null;
		}
		Dictionary<string, object> oDict = new Dictionary<string, object>();
		foreach (DictionaryEntry oEntry in oTable)
		{
			Hashtable oInner = oEntry.Value as Hashtable;
			oDict[(string)oEntry.Key] = oInner != null ? ToDictionary(oInner) : oEntry.Value;
		}
		return oDict;
	}
}
