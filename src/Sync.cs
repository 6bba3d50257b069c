using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Brings the back end's copy of the player down and merges it with the local copy: the save-merge
/// hooks of the systems with their own rules decide their keys; for the other keys the local value
/// wins (this device has sent everything it changed while online) and the server fills what the
/// local copy lacks (a new install, another device). The merged data becomes both copies and goes
/// back up.
/// </summary>
public static class Sync
{
	static bool ms_bSyncing;

	public static bool isSyncing
	{
		get { return ms_bSyncing; }
	}

	public static IEnumerator SyncCoroutine(Action<bool> fnDone, bool bAppRequestsOnly, bool bSyncGameData)
	{
		while (ms_bSyncing)
		{
			yield return null;
		}
		if (!CParseWrapper.IsLoggedIn)
		{
			if (fnDone != null)
			{
				fnDone(false);
			}
			yield break;
		}
		ms_bSyncing = true;
		bool bSucceeded = true;

		if (!bAppRequestsOnly && bSyncGameData)
		{
			bool bFetched = false;
			yield return CParseWrapper.instance.StartCoroutine(CParseWrapper.instance.crFetchUser(b => bFetched = b));
			if (bFetched)
			{
				string sServerJSON;
				ZUserData oServerData = new ZUserData();
				if (CParseWrapper.User.TryGetString("UserData", out sServerJSON))
				{
					oServerData.FromJSON(sServerJSON);
				}
				MergeServerToLocal(zCurrentUser.instance, oServerData);
				yield return CParseWrapper.instance.StartCoroutine(CParseWrapper.instance.crSaveData());
				bSucceeded = CParseWrapper.instance.lastSaveSucceeded;
			}
			else
			{
				bSucceeded = false;
			}
		}

		bool bRequestsFetched = false;
		bool bRequestsDone = false;
		CustomAppRequest.FetchRequests(delegate (List<Dictionary<string, object>> oRequests, bool bOk)
		{
			if (oRequests != null)
			{
				zFriendFlixUser.AddReceivedRequests(oRequests);
			}
			bRequestsFetched = bOk;
			bRequestsDone = true;
		});
		// The requests friends sent through Facebook come with the messages.
		ZFacebook.GetAppRequests(delegate (List<Dictionary<string, object>> oRequests)
		{
			if (oRequests != null)
			{
				zFriendFlixUser.AddReceivedRequests(oRequests);
			}
		});
		float fWaitUntil = Time.realtimeSinceStartup + 30f;
		while (!bRequestsDone && Time.realtimeSinceStartup < fWaitUntil)
		{
			yield return null;
		}
		bSucceeded &= bRequestsFetched || !bAppRequestsOnly;

		ms_bSyncing = false;
		if (fnDone != null)
		{
			fnDone(bSucceeded);
		}
	}

	/// <summary>
	/// Merges oServerData into oUser's copies (see the class comment) and saves the local copy; the
	/// server copy is queued to go up.
	/// </summary>
	public static void MergeServerToLocal(zCurrentUser oUser, ZUserData oServerData)
	{
		ZUserData oLocalData = oUser.localData;
		Dictionary<string, object> oMerged = new Dictionary<string, object>();

		RunMergeHook("GameEvent", () =>
		{
			if (GameEventManager.get != null)
			{
				GameEventManager.get.MergeGameEventSaveData(oLocalData, oServerData, oMerged);
			}
		});
		RunMergeHook("DailyChallenge", () => DailyChallengeEventManager.MergeChallengeData(oLocalData, oServerData, oMerged));
		RunMergeHook("DynamicMessage", () => DynamicMessagingSystem.MergeDynamicMessageData(oLocalData, oServerData, oMerged));
		RunMergeHook("Cutscene", () => LevelCutscenes.MergeSaveData(oLocalData, oServerData, oMerged));
		RunMergeHook("MicroEvents", () => MicroEvents.MergeRedeemedEvents(oLocalData, oServerData, oMerged));
		RunMergeHook("Progress", () => ProgressTracking.MergeSaveData(oLocalData, oServerData, oMerged));

		foreach (string sKey in new List<string>(oServerData.keys))
		{
			string sValue = oLocalData.hasKey(sKey) ? oLocalData.getString(sKey, null) : oServerData.getString(sKey, null);
			oUser.setString(sKey, sValue, UserDataStore.LocalAndServer);
		}
		foreach (KeyValuePair<string, object> kv in oMerged)
		{
			string sValue = kv.Value as string ?? (kv.Value == null ? null : ZMiniJSON.Encode(kv.Value, false));
			oUser.setString(kv.Key, sValue, UserDataStore.LocalAndServer);
		}
		oUser.save(UserDataStore.LocalAndServer);
		ZEventSystem.Raise(new CParseMergeServerToLocalEvent());
	}

	static void RunMergeHook(string sName, Action fnHook)
	{
		// One system's merge failing must not lose the rest of the player's data.
		try
		{
			fnHook();
		}
		catch (Exception e)
		{
			Debug.Log("Sync: the " + sName + " merge failed: " + e.Message);
		}
	}
}
