using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using Facebook.Unity;

/// <summary>
/// The player. Its server copy is the "UserData" field of the player's Parse user; save(Server)
/// hands it to CParseWrapper, and Sync merges it with the local copy after login. Coins themselves
/// are the Parse user's "Coins" field; the coin buckets kept here remember what the coins cost, so
/// spending can report how many real cents were spent.
/// </summary>
public class zCurrentUser : zUser
{
	public delegate void retrieveMessagesCallback(List<Dictionary<string, object>> oMessages, bool bSucceeded);
	public delegate void facebookSendAppRequestCallback(bool bSucceeded, int nSent, string sResponse);

	public const string LOCAL_ID = "current";
	const string COIN_BUCKETS_KEY = "CoinBuckets";
	const string LOCAL_FRIEND_ID_PREFIX = "localfriend_";
	const string SERVER_SAVE_KEY = LOCAL_SAVE_KEY_PREFIX + LOCAL_ID + "_Server";

	public zCurrentUser() : base(LOCAL_ID)
	{
		m_ServerData.FromJSON(LocalSaveData.getString(SERVER_SAVE_KEY, string.Empty));
	}

	public static zCurrentUser instance
	{
		get { return zUserManager.instance.currentUser; }
	}

	/// <summary>
	/// Logged in means the back end knows the player and the player is linked to Facebook, the
	/// two things sending requests to friends needs.
	/// </summary>
	public bool isLoggedIn()
	{
		return CParseWrapper.IsLoggedIn && isConnected;
	}

	/// <summary>
	/// The server copy is kept on the device too, so what a later start sends up holds every key the
	/// player has, not only those set in that run.
	/// </summary>
	public override void save(UserDataStore eStore)
	{
		LocalSaveData.setString(SERVER_SAVE_KEY, m_ServerData.ToJSON());
		base.save(eStore);
		if ((eStore & UserDataStore.Server) != 0)
		{
			CParseWrapper.SaveUserData(m_ServerData.ToJSON());
		}
	}

	public zUser getLocalFriend(int nIndex)
	{
		return zUserManager.instance.getUser(LOCAL_FRIEND_ID_PREFIX + nIndex.ToString(CultureInfo.InvariantCulture));
	}

	/// <summary>
	/// The system may have turned notifications on or off while the game was away; the cached
	/// answer is dropped so the next check asks again.
	/// </summary>
	public void resetNotificationsEnabled()
	{
		LocalSaveData.deleteKey("NotificationsEnabledChecked");
	}

	#region Coin buckets

	// Each bucket is [coins, cents paid for them]; coins are spent oldest bucket first.
	List<int[]> GetCoinBuckets()
	{
		List<int[]> oBuckets = new List<int[]>();
		ArrayList oArray = ZMiniJSON.Decode(GetCoinBucketsAsString(), ZMiniJSON.EJSONNumberDecoding.eDecodeAsDouble) as ArrayList;
		if (oArray != null)
		{
			foreach (object o in oArray)
			{
				ArrayList oPair = o as ArrayList;
				if (oPair != null && oPair.Count == 2)
				{
					oBuckets.Add(new int[] { getInt(oPair[0]), getInt(oPair[1]) });
				}
			}
		}
		return oBuckets;
	}

	void SetCoinBuckets(List<int[]> oBuckets)
	{
		ArrayList oArray = new ArrayList();
		foreach (int[] oBucket in oBuckets)
		{
			if (oBucket[0] > 0)
			{
				oArray.Add(new ArrayList { oBucket[0], oBucket[1] });
			}
		}
		SetCoinBucketsFromString(ZMiniJSON.Encode(oArray, false));
	}

	public string GetCoinBucketsAsString()
	{
		return getString(COIN_BUCKETS_KEY, "[]", UserDataStore.LocalAndServer);
	}

	public void SetCoinBucketsFromString(string sBuckets)
	{
		setString(COIN_BUCKETS_KEY, sBuckets, UserDataStore.LocalAndServer);
	}

	/// <summary>
	/// Coins bought for nCents (0 for coins earned or gifted).
	/// </summary>
	public void AddCoinBucket(int nCoins, int nCents)
	{
		if (nCoins <= 0)
		{
			return;
		}
		List<int[]> oBuckets = GetCoinBuckets();
		oBuckets.Add(new int[] { nCoins, nCents });
		SetCoinBuckets(oBuckets);
	}

	/// <summary>
	/// Takes nCoins out of the buckets, oldest first, and returns the cents those coins cost. A part
	/// of a bucket costs its share of the bucket's cents: 40 of 100 coins bought for 199 cents cost
	/// 80. Coins beyond the buckets cost nothing.
	/// </summary>
	public int SpendCoins(int nCoins)
	{
		List<int[]> oBuckets = GetCoinBuckets();
		int nCents = 0;
		while (nCoins > 0 && oBuckets.Count > 0)
		{
			int[] oBucket = oBuckets[0];
			int nTake = System.Math.Min(nCoins, oBucket[0]);
			int nBucketCents = (int)System.Math.Round((double)oBucket[1] * nTake / oBucket[0]);
			nCents += nBucketCents;
			oBucket[0] -= nTake;
			oBucket[1] -= nBucketCents;
			nCoins -= nTake;
			if (oBucket[0] <= 0)
			{
				oBuckets.RemoveAt(0);
			}
		}
		SetCoinBuckets(oBuckets);
		return nCents;
	}

	#endregion

	#region Requests to friends

	/// <summary>
	/// Sends the request through Facebook to each friend given, with its data as JSON; the callback
	/// gets the number of friends it reached.
	/// </summary>
	public void sendFacebookAppRequests(string sTitle, string sMessage, OGActionType eActionType, string sObjectID, Dictionary<string, object> oData, List<string> oFacebookIDs, facebookSendAppRequestCallback fnCallback)
	{
		if (!isLoggedIn() || oFacebookIDs == null || oFacebookIDs.Count == 0)
		{
			if (fnCallback != null)
			{
				fnCallback(false, 0, isLoggedIn() ? "no recipients" : "not logged in");
			}
			return;
		}

		string sData = ZMiniJSON.Encode(oData != null ? new Hashtable(oData) : new Hashtable());
		ZFacebook.SendAppRequest(sTitle, sMessage, eActionType, sObjectID, oFacebookIDs, sData, delegate (bool bSuccess, string sRequestID, List<string> oTo)
		{
			if (fnCallback != null)
			{
				fnCallback(bSuccess, oTo.Count, bSuccess ? sRequestID : "no friend reached");
			}
		});
	}

	#endregion
}
