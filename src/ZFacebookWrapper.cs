using System;
using System.Collections.Generic;
using Facebook.Unity;
using Wellezo.Core.Net;
using Wellezo.Dravalin.Misocial.Facebook;

/// <summary>
/// The Facebook SDK as the company SDK's Facebook channel sees it, over ZFacebook.
/// </summary>
public class ZFacebookWrapper : IFacebookWrapper
{
	private class Result : IResult
	{
		public Result(IDictionary<string, object> oResult, string sError, bool bCancelled)
		{
			ResultDictionary = oResult;
			RawResult = oResult != null ? ZMiniJSON.Encode(oResult) : null;
			Error = sError;
			Cancelled = bCancelled;
		}

		public string Error { get; private set; }
		public IDictionary<string, object> ResultDictionary { get; private set; }
		public string RawResult { get; private set; }
		public bool Cancelled { get; private set; }
	}

	public bool IsInitialized
	{
		get { return ZFacebook.IsInitialized; }
	}

	public bool IsLoggedIn
	{
		get { return ZFacebook.IsLoggedIn; }
	}

	public FacebookAccessToken CurrentAccessToken
	{
		get
		{
			AccessToken oToken = AccessToken.CurrentAccessToken;
			return ZFacebook.IsLoggedIn ? new FacebookAccessToken(oToken.TokenString, oToken.UserId, oToken.ExpirationTime) : null;
		}
	}

	public void Init(string appId, InitDelegate onInitComplete)
	{
		ZFacebook.Init(appId, () => onInitComplete());
	}

	public void LogInWithReadPermissions(IEnumerable<string> permissions, FacebookDelegate<IResult> callback)
	{
		ZFacebook.Login(permissions, bLoggedIn => callback(bLoggedIn ? new Result(new Dictionary<string, object> { { "user_id", ZFacebook.UserId } }, null, false) : new Result(null, null, true)));
	}

	public void LogInWithPublishPermissions(IEnumerable<string> permissions, FacebookDelegate<IResult> callback)
	{
		LogInWithReadPermissions(permissions, callback);
	}

	public void LogOut()
	{
		ZFacebook.Logout();
	}

	/// <summary>
	/// Answers "/me?fields=a,b" with the id and those of the fields the player has (a field the
	/// player has not shared is left out, as the Graph API does); any other query is an error.
	/// </summary>
	public void API(string query, WebMethod method, FacebookDelegate<IResult> callback)
	{
		Dictionary<string, object> oMe = ZFacebook.GetMe();
		string[] aParts = query.Split('?');
		if (oMe == null || aParts[0].Trim('/') != "me")
		{
			callback(new Result(null, oMe == null ? "not logged in" : "unsupported query " + query, false));
			return;
		}
		Dictionary<string, object> oAnswer = new Dictionary<string, object>();
		oAnswer["id"] = oMe["id"];
		string sFields = aParts.Length > 1 && aParts[1].StartsWith("fields=") ? aParts[1].Substring("fields=".Length) : "name";
		foreach (string sField in sFields.Split(','))
		{
			object oValue;
			if (oMe.TryGetValue(sField, out oValue))
			{
				oAnswer[sField] = oValue;
			}
		}
		callback(new Result(oAnswer, null, false));
	}
}
