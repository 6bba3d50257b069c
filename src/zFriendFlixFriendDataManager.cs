using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The player's Facebook friends as users, and what the friends server says of their progress:
/// each friend's last completed level is kept in the friend's local data ("LastCompletedLevel").
/// </summary>
public class zFriendFlixFriendDataManager
{
	public const string LAST_COMPLETED_LEVEL_KEY = "LastCompletedLevel";
	const string FRIEND_ID_PREFIX = "fb_";

	static zFriendFlixFriendDataManager ms_Instance;

	List<zUser> m_Friends = new List<zUser>();
	bool m_bSyncing;

	public static zFriendFlixFriendDataManager instance
	{
		get
		{
			if (ms_Instance == null)
			{
				ms_Instance = new zFriendFlixFriendDataManager();
			}
			return ms_Instance;
		}
	}

	/// <summary>
	/// Forgets the friends and any sync under way, with the users (zUserManager.Reset).
	/// </summary>
	public static void Reset()
	{
		ms_Instance = null;
	}

	public List<zUser> friends
	{
		get { return m_Friends; }
	}

	/// <summary>
	/// The user for a Facebook friend, made on first sight; bIsFriend lists it among the friends.
	/// </summary>
	public static zUser CreateUser(string sFacebookID, string sFirstName, string sIconUrl, bool bIsFriend)
	{
		if (string.IsNullOrEmpty(sFacebookID))
		{
			return null;
		}
		zUser oUser = zUserManager.instance.getUser(FRIEND_ID_PREFIX + sFacebookID);
		oUser.setString(zUser.data.FacebookId, sFacebookID, UserDataStore.Local);
		if (!string.IsNullOrEmpty(sFirstName))
		{
			oUser.setString(zUser.data.FirstName, sFirstName, UserDataStore.Local);
		}
		if (!string.IsNullOrEmpty(sIconUrl))
		{
			oUser.setString(zUser.data.FacebookIcon, sIconUrl, UserDataStore.Local);
		}
		if (bIsFriend && !instance.m_Friends.Contains(oUser))
		{
			instance.m_Friends.Add(oUser);
		}
		return oUser;
	}

	public bool isSyncing()
	{
		return m_bSyncing;
	}

	/// <summary>
	/// Chapter sets group "ChaptersPerChapterSet" chapters; friends' progress is compared within the
	/// set the player is in. Empty while the player's place is unknown.
	/// </summary>
	public string GetKeyForCurrentChapterSet()
	{
		Game oGame = Game.Get;
		if (oGame == null || oGame.progressTracking == null || oGame.progressTracking.maxLevel == null || oGame.progressTracking.maxLevel.levelInfo == null)
		{
			return string.Empty;
		}
		int nPerSet = Mathf.Max(1, Config.getValue("ChaptersPerChapterSet", 10));
		return "ChapterSet" + (oGame.progressTracking.maxLevel.levelInfo.levelSetIndex / nPerSet);
	}

	/// <summary>
	/// A friend who has finished the last level; bMultiple tells whether more than one has.
	/// </summary>
	public zUser findFriendFinishedContent(ref bool bMultiple)
	{
		Game oGame = Game.Get;
		if (oGame == null || oGame.puzzleLevelGame == null)
		{
			return null;
		}
		int nLast = oGame.puzzleLevelGame.levelCount - 1;
		zUser oFound = null;
		int nCount = 0;
		foreach (zUser oFriend in m_Friends)
		{
			if (oFriend.getInt(LAST_COMPLETED_LEVEL_KEY, -1, UserDataStore.Local) >= nLast)
			{
				oFound = oFound ?? oFriend;
				nCount++;
			}
		}
		bMultiple = nCount > 1;
		return oFound;
	}

	/// <summary>
	/// The friend whose last completed level this is; bMultiple tells whether more than one is there.
	/// </summary>
	public bool FindFriendAtLevel(int nLevelIndex, out zUser friend, out bool bMultiple)
	{
		List<zUser> oThere = m_Friends.FindAll(f => f.getInt(LAST_COMPLETED_LEVEL_KEY, -1, UserDataStore.Local) == nLevelIndex);
		friend = oThere.Count > 0 ? oThere[0] : null;
		bMultiple = oThere.Count > 1;
		return friend != null;
	}

	/// <summary>
	/// After a Facebook login: the friends Facebook lists become users, their Facebook ids are
	/// mapped to the zids the friends server knows them by, and the friends server gives each one's
	/// last completed level (its answer lists the friends past level 0 with their level). The map
	/// nodes show them once SyncResultEvent is raised.
	/// </summary>
	public IEnumerator crSyncFriends()
	{
		if (m_bSyncing || !ZFacebook.IsLoggedIn)
		{
			yield break;
		}
		m_bSyncing = true;
		ZFacebook.GetFriends(delegate (List<Dictionary<string, object>> oList)
		{
			foreach (Dictionary<string, object> oFriend in oList ?? new List<Dictionary<string, object>>())
			{
				CreateUser(oFriend["id"] as string, oFriend.ContainsKey("first_name") ? oFriend["first_name"] as string : null, null, true);
			}
		});
		List<string> oMissing = m_Friends.ConvertAll(f => f.getString(zUser.data.FacebookId)).FindAll(s => dravalinUtils.getZid(s, false) == null);
		if (oMissing.Count > 0 && zdkinit.instance != null)
		{
			zdkinit.instance.MapFacebookIds(oMissing);
			float fWaitUntil = Time.realtimeSinceStartup + 10f;
			while (oMissing.Exists(s => dravalinUtils.getZid(s, false) == null) && Time.realtimeSinceStartup < fWaitUntil)
			{
				yield return null;
			}
		}
		Dictionary<string, zUser> oByPid = new Dictionary<string, zUser>();
		ArrayList oPids = new ArrayList();
		foreach (zUser oFriend in m_Friends)
		{
			string sPid = dravalinUtils.getZid(oFriend, false);
			if (!string.IsNullOrEmpty(sPid))
			{
				oByPid[sPid] = oFriend;
				oPids.Add(sPid);
			}
		}
		ZGameServer.ZOperation oOp = ZGameServer.GetFriendsLastCompletedLevel(oPids, 0, oPids.Count, GetKeyForCurrentChapterSet());
		while (!oOp.IsDone)
		{
			yield return null;
		}
		Hashtable oAnswer = oOp.Error == null ? oOp.Result as Hashtable : null;
		if (oAnswer != null && oAnswer["Friends"] is ArrayList)
		{
			foreach (zUser oFriend in m_Friends)
			{
				oFriend.deleteKey(LAST_COMPLETED_LEVEL_KEY, UserDataStore.Local);
			}
			foreach (Hashtable oEntry in (ArrayList)oAnswer["Friends"])
			{
				zUser oFriend;
				if (oEntry["Pid"] != null && oByPid.TryGetValue(oEntry["Pid"].ToString(), out oFriend))
				{
					oFriend.setInt(LAST_COMPLETED_LEVEL_KEY, zUser.getInt(oEntry["Level"]), UserDataStore.Local);
				}
			}
			zUserManager.instance.saveUsers();
		}
		m_bSyncing = false;
		ZEventSystem.Raise(new SyncResultEvent());
	}
}
