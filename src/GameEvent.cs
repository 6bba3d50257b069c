using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// One live game event (a collection or a streak event) as the remote config defines it: a
/// "Data" table (GameEventData) and optional "Progression", "Rewards", "Collection" and
/// "Purchases" tables for its components. GameEventManager parses every "GameEvent..." key into
/// one of these and activates the one that is available; activation builds the components (from
/// the settings prefab the data names, or from the config tables alone) while
/// GameEventManager.get.availableEvent already points here, since their Awake reads its progress.
/// </summary>
public class GameEvent
{
	public const string SAVE_DATA_KEY = "GameEventSaveData";
	public const string SINGLE_PROGRESS_KEY = "GameEventProgress";

	public GameEventData m_Data = new GameEventData();
	public GameEventProgress m_Progress = new GameEventProgress();
	public GameEventFriendProgress m_FriendProgress = new GameEventFriendProgress();

	public CustomCollection m_CustomCollection;
	public CustomLevelProgression m_CustomProgression;
	public CustomRewards m_CustomRewards;
	public CustomPurchases m_CustomPurchases;

	private bool m_bValid;
	private bool m_bActivated;
	private GameObject m_Settings;
	private Hashtable m_ProgressionTable;
	private Hashtable m_RewardsTable;
	private Hashtable m_CollectionTable;
	private Hashtable m_PurchasesTable;

	/// <summary>
	/// Reads the event from its config entry and loads the player's saved progress for it. An
	/// entry without a name, a start or an end date is kept but never available or announced.
	/// </summary>
	public void Parse(Hashtable oEventInfo)
	{
		m_bValid = m_Data.FromJSON(oEventInfo["Data"] as Hashtable);

		JSONHelper.TryGetHashtable(oEventInfo, "Progression", ref m_ProgressionTable);
		JSONHelper.TryGetHashtable(oEventInfo, "Rewards", ref m_RewardsTable);
		JSONHelper.TryGetHashtable(oEventInfo, "Collection", ref m_CollectionTable);
		JSONHelper.TryGetHashtable(oEventInfo, "Purchases", ref m_PurchasesTable);

		if (oEventInfo.ContainsKey("FriendLevelProgress"))
		{
			m_FriendProgress.FromJSON(oEventInfo);
		}

		m_Progress = new GameEventProgress();
		m_Progress.eventID = m_Data.m_Name;
		m_Progress.eventType = m_Data.m_EventType;
		LoadProgress();
	}

	public void ActivateEvent()
	{
		if (m_bActivated)
		{
			return;
		}
		m_bActivated = true;

		FetchPriorityAssetBundles();
		FetchAssetBundles();
		BuildComponents();
		LinkCollectionProgress();

		ZEventSystem.Raise(new GameEventStateUpdatedEvent(true));
	}

	public void AnnounceEvent()
	{
		FetchPriorityAssetBundles();

		ZEventSystem.Raise(new GameEventStateUpdatedEvent(false));
	}

	/// <summary>
	/// Playable now: inside its dates, the player at its level, not switched off from the debug
	/// menu, and, when asked, its asset bundles are on the device.
	/// </summary>
	public bool IsAvailable(bool bCheckAssetBundles)
	{
		if (!m_bValid || DebugMenu.GetBool("GameEvent/Always Unavailable", false))
		{
			return false;
		}
		if (!IsInDateWindow() || !IsUserAtMinLevel())
		{
			return false;
		}
		return !bCheckAssetBundles || (AreFetched(m_Data.m_PriorityAssetBundles) && AreFetched(m_Data.m_AssetBundles));
	}

	/// <summary>
	/// To be announced: inside the announcement window and not playable, which covers the time
	/// before it starts and a player below its level while it runs.
	/// </summary>
	public bool IsAvailableForAnnouncements(bool bCheckAssetBundles)
	{
		if (!m_bValid || !IsInAnnouncementDateWindow() || IsAvailable(bCheckAssetBundles))
		{
			return false;
		}
		return !bCheckAssetBundles || AreFetched(m_Data.m_PriorityAssetBundles);
	}

	public bool IsInDateWindow()
	{
		DateTime oNow = DateTime.Now;
		return oNow >= m_Data.m_StartDate && oNow < m_Data.m_EndDate;
	}

	public bool IsInAnnouncementDateWindow()
	{
		DateTime oNow = DateTime.Now;
		return oNow >= m_Data.m_AnnouncementDate && oNow < m_Data.m_EndDate;
	}

	public bool IsUserAtMinLevel()
	{
		return LiveOpsCommon.IsUserAtMinLevel(m_Data.m_MinLevel);
	}

	public DateTime GetStartDate()
	{
		return m_Data.m_StartDate;
	}

	public DateTime GetEndDate()
	{
		return m_Data.m_EndDate;
	}

	public void FetchAssetBundles()
	{
		foreach (string sBundle in m_Data.m_AssetBundles)
		{
			ZAssetBundleSystem.SetFetch(sBundle, true);
		}
	}

	// The announcement's bundles come before any other event's, the higher priority first.
	public void FetchPriorityAssetBundles()
	{
		foreach (string sBundle in m_Data.m_PriorityAssetBundles)
		{
			ZAssetBundleSystem.SetPriority(sBundle, m_Data.m_Priority + 1);
			ZAssetBundleSystem.SetFetch(sBundle, true);
		}
	}

	/// <summary>
	/// Writes this event's progress into the user's list of event saves, replacing its earlier
	/// entry, and saves the user locally; the next sync takes it to the server.
	/// </summary>
	public void SaveProgress()
	{
		ArrayList oSaves = ReadSaves();
		Hashtable oEntry = new Hashtable();
		m_Progress.ToJSON(oEntry);

		bool bReplaced = false;
		for (int i = 0; i < oSaves.Count; i++)
		{
			Hashtable oSave = oSaves[i] as Hashtable;
			if (oSave != null && string.Equals(oSave["eventID"] as string, m_Progress.eventID))
			{
				oSaves[i] = oEntry;
				bReplaced = true;
				break;
			}
		}
		if (!bReplaced)
		{
			oSaves.Add(oEntry);
		}

		zCurrentUser.instance.setString(SAVE_DATA_KEY, ZMiniJSON.Encode(oSaves, false), UserDataStore.LocalAndServer);
		zCurrentUser.instance.save(UserDataStore.Local);

		ZEventSystem.Raise(new ProgressUpdatedEvent());
	}

	public bool IsRepeatable()
	{
		return m_Data.m_Repeatable;
	}

	/// <summary>
	/// True while some reward has been unlocked and not yet collected.
	/// </summary>
	public bool AreAnyRewardsUnlocked()
	{
		if (m_CustomRewards == null || m_CustomRewards.rewardList == null)
		{
			return false;
		}
		for (int i = 0; i < m_CustomRewards.rewardList.Count; i++)
		{
			bool bCollected = i < m_Progress.rewards.Count && m_Progress.rewards[i].collected;
			if (!bCollected && m_CustomRewards.CalcIsRewardUnlocked(i, m_Progress.levels))
			{
				return true;
			}
		}
		return false;
	}

	public bool IsOver()
	{
		return DateTime.Now >= m_Data.m_EndDate;
	}

	/// <summary>
	/// A collection event is complete once every tier is filled; an event with a level map once
	/// every level has stars.
	/// </summary>
	public bool IsComplete()
	{
		if (m_Data.m_EventType == GameEventData.EventType.Collection && m_CustomCollection != null && m_CustomCollection.tierList != null && m_CustomCollection.tierList.Count > 0)
		{
			return m_Progress.collectionActiveIndex >= m_CustomCollection.tierList.Count;
		}
		if (m_CustomProgression != null && m_CustomProgression.levelList != null && m_CustomProgression.levelList.Count > 0)
		{
			if (m_Progress.levels.Count < m_CustomProgression.levelList.Count)
			{
				return false;
			}
			for (int i = 0; i < m_CustomProgression.levelList.Count; i++)
			{
				if (m_Progress.levels[i].stars <= 0)
				{
					return false;
				}
			}
			return true;
		}
		return false;
	}

	// The info popup shows once, the first time the event's map opens.
	public bool ShouldSurfaceInfoPopup()
	{
		return m_bActivated && !m_Progress.infoPopupSurfaced;
	}

	// The premium offer follows the info popup once, while nothing premium has been bought.
	public bool ShouldSurfacePremiumPopup()
	{
		if (!m_bActivated || !m_CustomPurchases || m_CustomPurchases.purchaseList == null || m_CustomPurchases.purchaseList.Count == 0)
		{
			return false;
		}
		return m_Progress.infoPopupSurfaced && !m_Progress.premiumPopupSurfaced && m_Progress.purchasedContent.Count == 0;
	}

	// The finalize popup shows once, when the event has been completed.
	public bool ShouldSurfaceFinalizePopup()
	{
		return !string.IsNullOrEmpty(m_Data.m_FinalizePopup) && !m_Progress.finalizePopupSurfaced && IsComplete();
	}

	public void InfoPopupSurfaced()
	{
		m_Progress.infoPopupSurfaced = true;
		SaveProgress();
	}

	public void PremiumPopupSurfaced()
	{
		m_Progress.premiumPopupSurfaced = true;
		SaveProgress();
	}

	public void FinalizePopupSurfaced()
	{
		m_Progress.finalizePopupSurfaced = true;
		SaveProgress();
	}

	/// <summary>
	/// The friend whose progress the server reported on this event level, or null.
	/// </summary>
	public CustomFriendLevelProgress GetLevelProgress(int nLevelIndex)
	{
		if (m_FriendProgress.levels == null)
		{
			return null;
		}
		foreach (CustomFriendLevelProgress oLevel in m_FriendProgress.levels)
		{
			if (oLevel.levelIndex == nLevelIndex)
			{
				return oLevel;
			}
		}
		return null;
	}

	private void LoadProgress()
	{
		if (string.IsNullOrEmpty(m_Progress.eventID))
		{
			return;
		}

		foreach (object oSave in ReadSaves())
		{
			Hashtable oSaveTable = oSave as Hashtable;
			if (oSaveTable != null && string.Equals(oSaveTable["eventID"] as string, m_Progress.eventID))
			{
				m_Progress.FromJSON(oSaveTable);
				return;
			}
		}

		// Saves from before the list kept one event's progress under its own key.
		string sSingle = zCurrentUser.instance.getString(SINGLE_PROGRESS_KEY, string.Empty, UserDataStore.LocalAndServer);
		Hashtable oSingle = string.IsNullOrEmpty(sSingle) ? null : ZMiniJSON.Decode(sSingle, ZMiniJSON.EJSONNumberDecoding.eDecodeAsDouble) as Hashtable;
		if (oSingle != null && string.Equals(oSingle["eventID"] as string, m_Progress.eventID))
		{
			m_Progress.FromJSON(oSingle);
		}
	}

	private static ArrayList ReadSaves()
	{
		string sSaves = zCurrentUser.instance.getString(SAVE_DATA_KEY, string.Empty, UserDataStore.LocalAndServer);
		ArrayList oSaves = string.IsNullOrEmpty(sSaves) ? null : ZMiniJSON.Decode(sSaves, ZMiniJSON.EJSONNumberDecoding.eDecodeAsDouble) as ArrayList;
		return oSaves ?? new ArrayList();
	}

	private static bool AreFetched(List<string> oBundles)
	{
		foreach (string sBundle in oBundles)
		{
			if (!ZAssetBundleSystem.IsFetched(sBundle))
			{
				return false;
			}
		}
		return true;
	}

	/// <summary>
	/// Builds the settings object under the manager: the settings prefab when the data names one
	/// that loads, otherwise a plain object with a component for each config table. The config
	/// tables are then applied over what the components hold.
	/// </summary>
	private void BuildComponents()
	{
		Transform oParent = GameEventManager.get != null ? GameEventManager.get.transform : null;

		if (!string.IsNullOrEmpty(m_Data.m_SettingsPrefab))
		{
			GameObject oPrefab = Prefabber.LoadGameObject(m_Data.m_SettingsPrefab);
			if (oPrefab != null)
			{
				m_Settings = UnityEngine.Object.Instantiate(oPrefab, oParent);
			}
		}

		if (m_Settings == null)
		{
			if (m_ProgressionTable == null && m_RewardsTable == null && m_CollectionTable == null && m_PurchasesTable == null)
			{
				return;
			}

			// Built inactive, so the components wake with their lists in place.
			m_Settings = new GameObject("GameEvent " + m_Data.m_Name);
			m_Settings.SetActive(false);
			if (oParent != null)
			{
				m_Settings.transform.SetParent(oParent, false);
			}
			AddConfigComponents(m_Settings);
			m_Settings.SetActive(true);
		}

		m_CustomProgression = m_Settings.GetComponentInChildren<CustomLevelProgression>(true);
		m_CustomRewards = m_Settings.GetComponentInChildren<CustomRewards>(true);
		m_CustomCollection = m_Settings.GetComponentInChildren<CustomCollection>(true);
		m_CustomPurchases = m_Settings.GetComponentInChildren<CustomPurchases>(true);

		if (m_CustomProgression != null && m_ProgressionTable != null)
		{
			m_CustomProgression.FromJSON(m_ProgressionTable);
		}
		if (m_CustomRewards != null && m_RewardsTable != null)
		{
			m_CustomRewards.FromJSON(m_RewardsTable);
		}
		if (m_CustomCollection != null && m_CollectionTable != null)
		{
			m_CustomCollection.FromJSON(m_CollectionTable);
		}
		if (m_CustomPurchases != null && m_PurchasesTable != null)
		{
			m_CustomPurchases.FromJSON(m_PurchasesTable);
		}
	}

	// Rewards and purchases take config values only for ids they already hold, so the ids listed
	// in config are entered first.
	private void AddConfigComponents(GameObject oSettings)
	{
		if (m_ProgressionTable != null)
		{
			CustomLevelProgression oProgression = oSettings.AddComponent<CustomLevelProgression>();
			oProgression.levelList = new List<CustomLevelInfo>();
			oProgression.levelPools = new List<CustomLevelProgression.LevelPool>();
		}

		if (m_RewardsTable != null)
		{
			CustomRewards oRewards = oSettings.AddComponent<CustomRewards>();
			oRewards.rewardList = new List<CustomReward>();
			foreach (string sID in ReadIDs(m_RewardsTable, "rewardList", "rewardID"))
			{
				CustomReward oReward = new CustomReward();
				oReward.rewardID = sID;
				oReward.gifts = new List<CustomGift>();
				oRewards.rewardList.Add(oReward);
			}
		}

		if (m_CollectionTable != null)
		{
			CustomCollection oCollection = oSettings.AddComponent<CustomCollection>();
			oCollection.m_DropDataList = new List<CustomCollectionDropData>();
			oCollection.tierList = new List<CustomCollectionInfo>();
			oCollection.dropScaleForAheadLevelsCurve = new AnimationCurve();
		}

		if (m_PurchasesTable != null)
		{
			CustomPurchases oPurchases = oSettings.AddComponent<CustomPurchases>();
			oPurchases.purchaseList = new List<CustomPurchase>();
			foreach (string sID in ReadIDs(m_PurchasesTable, "purchaseList", "purchaseID"))
			{
				CustomPurchase oPurchase = new CustomPurchase();
				oPurchase.purchaseID = sID;
				oPurchase.gifts = new List<CustomGift>();
				oPurchases.purchaseList.Add(oPurchase);
			}
		}
	}

	private static List<string> ReadIDs(Hashtable table, string sListKey, string sIDKey)
	{
		List<string> oIDs = new List<string>();
		ArrayList oEntries = null;
		if (JSONHelper.TryGetArray(table, sListKey, ref oEntries))
		{
			foreach (object oEntry in oEntries)
			{
				Hashtable oEntryTable = oEntry as Hashtable;
				string sID = null;
				if (oEntryTable != null && JSONHelper.TryGetString(oEntryTable, sIDKey, ref sID) && !oIDs.Contains(sID))
				{
					oIDs.Add(sID);
				}
			}
		}
		return oIDs;
	}

	// Each collection tier counts into its own entry of the saved progress.
	private void LinkCollectionProgress()
	{
		if (m_CustomCollection == null || m_CustomCollection.tierList == null)
		{
			return;
		}
		List<CollectionTierProgress> oTierProgress = m_Progress.collectionTierProgressList;
		while (oTierProgress.Count < m_CustomCollection.tierList.Count)
		{
			oTierProgress.Add(new CollectionTierProgress());
		}
		for (int i = 0; i < m_CustomCollection.tierList.Count; i++)
		{
			m_CustomCollection.tierList[i].collectionTierProgress = oTierProgress[i];
		}
	}
}
