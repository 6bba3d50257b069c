/*
 * Holds one race event: its configuration, parsed from a config Hashtable, and the player's
 * progress in it, which is kept as one entry in a JSON array shared by all race events in user
 * data. Parsing checks the version, id, date mode and reward tier. It builds the reward list,
 * marks asset bundles for fetching, and only then loads saved progress for the matching UniqueID.
 * Loading comes last because saved reward completion is matched by list position, and the saved
 * start and end times are read only in endless mode. Gameplay calls change the progress fields and
 * then persist them through a read-modify-write of the shared array.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class RaceEvent
{
	// Version constants
	private const double RACE_MANAGER_SYSTEM_VERSION = 1.0;

	// Keys for serialization
	private const string LEVELS_COMPLETED_KEY = "LevelsCompleted";
	public const string LAST_RACE_FINISH_TIME_KEY = "LastRaceFinishTime";
	public const string RACE_COMPLETED_KEY = "RaceCompleted";
	public const string PENDING_REWARD_KEY = "PendingRewardIndex";
	public const string START_LEVEL_INDEX_KEY = "StartLevelIndex";
	public const string REWARD_SAVE_DATA_KEY = "RewardSaveData";
	public const string REWARD_COMPLETED_KEY = "Completed";
	public const string RACE_START_TIME_KEY = "RaceStartTime";
	public const string RACE_END_TIME_KEY = "RaceEndTime";
	public const string ENDLESS_MODE_KEY = "EndlessMode";
	public const string NEEDS_INITIALIZATION_KEY = "NeedsInitialization";
	public const string HAS_SEEN_LAUNCH_POPUP_KEY = "HasSeenLaunchPopup";

	/// <summary>
	/// Identifies the event in config and is the key used to find this race's entry in the shared
	/// save array.
	/// </summary>
	public string m_sUniqueID;
	public string m_sMapButtonPrefab;
	public DateTime m_AnnouncementDate;

	private double m_dSystemVersion;

	/// <summary>
	/// In the StartAndEndDates mode these come from config. In endless mode ActivateEvent computes
	/// them and they are saved and loaded with progress.
	/// </summary>
	public DateTime m_StartTime = DateTime.MinValue;
	public DateTime m_EndTime = DateTime.MinValue;

	public int m_nRaceCooldownTime;
	/// <summary>
	/// Hours. ActivateEvent adds this to the start time in endless mode, and ParseHashtable rejects
	/// a value of zero.
	/// </summary>
	public int m_nRaceDuration;
	public int m_nMinLevel;


	public DateTime m_LastRaceFinishTime = DateTime.MinValue;
	/// <summary>
	/// The player's max level index when the race was activated; every reward threshold is an
	/// offset from this index.
	/// </summary>
	public int m_nStartLevelIndex;
	public bool m_bEndlessMode;
	public bool m_bRaceCompleted;

	// The index into m_RaceRewards
	public int m_nPendingRewardIndex = -1;
	/// <summary>
	/// True means the next ActivateEvent starts a fresh run. Finishing or deactivating the race
	/// sets it back to true.
	/// </summary>
	public bool m_bNeedsInitialization = true;
	public bool m_bHasSeenLaunchPopup = false;

	public DateTime m_SoftKillDate = DateTime.MaxValue;

	/// <summary>
	/// When true, raceSectionHasViralGate always reports false.
	/// </summary>
	private bool m_bSkipViralGates = false;

	public string[] m_sAssetBundles;
	/// <summary>
	/// Built in the order the config table enumerates its keys. Saved completion flags are matched
	/// back to entries by this position.
	/// </summary>
	public List<RaceReward> m_RaceRewards = new List<RaceReward>();

	/// <summary>
	/// Writes into the given table in place, so an existing save entry keeps any keys not written
	/// here. Dates use the round-trip "o" format.
	/// </summary>
	public void Serialize( Hashtable oDict )
	{
		oDict["SystemVersion"] = m_dSystemVersion;

		oDict["UniqueID"] = m_sUniqueID;

		oDict[RaceEvent.RACE_COMPLETED_KEY] = m_bRaceCompleted;

		oDict[RaceEvent.LAST_RACE_FINISH_TIME_KEY] = m_LastRaceFinishTime.ToString("o");
		oDict[RaceEvent.PENDING_REWARD_KEY] = m_nPendingRewardIndex;
		oDict[RaceEvent.START_LEVEL_INDEX_KEY] = m_nStartLevelIndex;
		oDict[RaceEvent.NEEDS_INITIALIZATION_KEY] = m_bNeedsInitialization;
		oDict[RaceEvent.HAS_SEEN_LAUNCH_POPUP_KEY] = m_bHasSeenLaunchPopup;

		// Start and end are saved only in endless mode, because in fixed-date mode config supplies
		// them on every parse.
		if (m_bEndlessMode) {
			oDict[RaceEvent.RACE_START_TIME_KEY] = m_StartTime.ToString("o");
			oDict[RaceEvent.RACE_END_TIME_KEY] = m_EndTime.ToString("o");
		}

		ArrayList rewardsData = new ArrayList();
		foreach (var item in m_RaceRewards) {
			Hashtable iterHash = new Hashtable();
			iterHash[RaceEvent.REWARD_COMPLETED_KEY] = item.completed;
			rewardsData.Add(iterHash);
		}
		oDict[RaceEvent.REWARD_SAVE_DATA_KEY] = rewardsData;
	}

	/// <summary>
	/// Missing keys fall back to defaults; a missing launch-popup flag counts as already seen.
	/// </summary>
	public void Unserialize(Hashtable oDict)
	{
		m_dSystemVersion = oDict.ExtractValue<Hashtable, double>("SystemVersion", 0.0);
		m_sUniqueID = oDict.ExtractValue<Hashtable, string>("UniqueID", string.Empty);

		m_bRaceCompleted = oDict.ExtractValue<Hashtable, bool>(RACE_COMPLETED_KEY, false);

		m_LastRaceFinishTime = DateTime.Parse(oDict.ExtractValue<Hashtable, string>(LAST_RACE_FINISH_TIME_KEY, string.Empty));
		m_nPendingRewardIndex = oDict.ExtractValue<Hashtable, int>(PENDING_REWARD_KEY, -1);
		m_nStartLevelIndex = oDict.ExtractValue<Hashtable, int>(START_LEVEL_INDEX_KEY, 0);
		m_bNeedsInitialization = oDict.ExtractValue<Hashtable, bool>(NEEDS_INITIALIZATION_KEY, true);
		m_bHasSeenLaunchPopup = oDict.ExtractValue<Hashtable, bool>(HAS_SEEN_LAUNCH_POPUP_KEY, true);

		// Depends on m_bEndlessMode having been set by ParseHashtable before progress is loaded.
		if (m_bEndlessMode) {
			m_StartTime = oDict.ExtractValue<Hashtable, DateTime>(RACE_START_TIME_KEY, m_StartTime);
			m_EndTime = oDict.ExtractValue<Hashtable, DateTime>(RACE_END_TIME_KEY, m_EndTime);
		}

		ArrayList rewardsData = null;
		JSONHelper.TryGetArray(oDict, REWARD_SAVE_DATA_KEY, ref rewardsData);
		if (rewardsData != null)
		{
			// Bounded by both counts. Extra saved entries are ignored, and rewards with no saved
			// entry keep their current completed value.
			for (int index = 0; index < m_RaceRewards.Count && index < rewardsData.Count; index++)
			{
				Hashtable rewardHash = rewardsData[index] as Hashtable;
				if (rewardHash == null) continue;
				m_RaceRewards[index].completed = rewardHash.ExtractValue<Hashtable, bool>(RaceEvent.REWARD_COMPLETED_KEY, false);
			}
		}
	}

	/// <summary>
	/// Returns false on the first rejected field, so a failed parse can leave some fields already
	/// overwritten.
	/// </summary>
	public bool ParseHashtable(Hashtable oRaceEventInfo)
	{
		m_dSystemVersion = oRaceEventInfo.ExtractValue<Hashtable, double>("SystemVersion", 0.0);
		if (m_dSystemVersion < RACE_MANAGER_SYSTEM_VERSION)
		{
			return false;
		}

		m_sUniqueID = oRaceEventInfo.ExtractValue<Hashtable, string>("UniqueID", string.Empty);
		if (string.IsNullOrEmpty(m_sUniqueID))
		{
			return false;
		}

		// The Dates block is optional. When it is absent, the mode and times keep whatever values
		// they already had.
		Hashtable oDatesInfo = oRaceEventInfo.ExtractValue<Hashtable, Hashtable>("Dates", null);
		if (oDatesInfo != null)
		{
			string sMethod = oDatesInfo.ExtractValue<Hashtable, string>("Method", string.Empty);
			switch (sMethod)
			{
				case "StartAndEndDates":
				{
					Hashtable oDateInfo = oDatesInfo.ExtractValue<Hashtable, Hashtable>("Data", null);
					m_AnnouncementDate = oDateInfo.ExtractValue<Hashtable, DateTime>("AnnounceDate", DateTime.MinValue);
					m_StartTime = oDateInfo.ExtractValue<Hashtable, DateTime>("StartDate", DateTime.MinValue);
					m_EndTime = oDateInfo.ExtractValue<Hashtable, DateTime>("EndDate", DateTime.MinValue);
					m_bEndlessMode = false;
					
					// Both dates are required; either one missing rejects the event.
					if (m_StartTime == DateTime.MinValue)
					{
						return false;
					}

					if (m_EndTime == DateTime.MinValue)
					{
						return false;
					}
				}
				break;
				
				// Endless mode gives only durations. The actual window is fixed at activation.
				case "DurationAndCoolDownHours":
				{
					Hashtable oDurationCoolDown = oDatesInfo.ExtractValue<Hashtable, Hashtable>("Data", null);
					m_nRaceCooldownTime = oDurationCoolDown.ExtractValue<Hashtable, int>("CoolDownHours", 0);
					m_nRaceDuration = oDurationCoolDown.ExtractValue<Hashtable, int>("DurationHours", 0);
					m_SoftKillDate = oDurationCoolDown.ExtractValue<Hashtable, DateTime>("SoftKillDate", DateTime.MaxValue);
					m_bEndlessMode = true;
					
					if (m_nRaceDuration == 0) {
						return false;
					}
				}
				break;
				
				default:
					return false;
			}
		}

		m_nMinLevel = oRaceEventInfo.ExtractValue<Hashtable, int>("MinLevel", 0);

		m_bSkipViralGates = oRaceEventInfo.ExtractValue<Hashtable, bool>("SkipViralGates", false);

		ArrayList oAssetBundles = null;
		JSONHelper.TryGetArray(oRaceEventInfo, "AssetBundles", ref oAssetBundles);

		if (oAssetBundles != null)
		{
			m_sAssetBundles = new string[oAssetBundles.Count];

			for (int nIndex = 0; nIndex < oAssetBundles.Count; nIndex++)
			{
				// Entries that are not strings become null and are skipped when fetching.
				string sAssetBundle = oAssetBundles[nIndex] as string;
				m_sAssetBundles[nIndex] = sAssetBundle;
			}
		}

		m_sMapButtonPrefab = oRaceEventInfo.ExtractValue<Hashtable, string>("MapButtonPrefab", string.Empty);

		// TierData is required, and an unknown Method rejects the event.
		Hashtable oRaceDataContainer = oRaceEventInfo.ExtractValue<Hashtable, Hashtable>("TierData", null);

		if (oRaceDataContainer != null)
		{
			string sTierMethod = oRaceDataContainer.ExtractValue<Hashtable, String>("Method", string.Empty);

			switch (sTierMethod)
			{
				case "LevelsRequired":
				{
					if (!ParseLevelsRequiredData(oRaceDataContainer)) {
						return false;
					}
				}
				break;
				
				case "IncreasedPlayTime":
				{
					if (!ParseIncreasedPlayTimeData(oRaceDataContainer)) {
						return false;
					}
				}
				break;
				
				default:
				{
					return false;
				}
			}
		}
		else
		{
			return false;
		}

		// Bundles are marked for fetching only once the whole config has been accepted.
		if (m_sAssetBundles != null) {
			// Fetch all assetbundles required for this event
			foreach(string assetBundle in m_sAssetBundles) {
				if (!string.IsNullOrEmpty(assetBundle)) {
					ZAssetBundleSystem.SetFetch(assetBundle, true);
				}
			}
		}

		LoadRaceProgress();

		return true;
	}

	/// <summary>
	/// Replaces m_RaceRewards with one reward per entry under Data, and returns false if Data is
	/// absent.
	/// </summary>
	private bool ParseLevelsRequiredData(Hashtable tierData)
	{
		Hashtable rewardsContainer = tierData.ExtractValue<Hashtable, Hashtable>("Data", null);

		if (rewardsContainer != null) {
			m_RaceRewards.Clear();
			foreach(string rewardString in rewardsContainer.Keys) {
				Hashtable rewardData = rewardsContainer[rewardString] as Hashtable;
				RaceReward raceReward = new RaceReward();
				raceReward.levelsRequired = rewardData.ExtractValue<Hashtable, int>("LevelsRequired", 0);
				raceReward.nodePrefab = rewardData.ExtractValue<Hashtable, string>("NodePrefab", string.Empty);
				raceReward.displayPrefab = rewardData.ExtractValue<Hashtable, string>("TreasureChestPrefab", string.Empty);
				// Enum.Parse throws on an empty or unknown name, so every reward must name a valid
				// MatchingPieceType.
				raceReward.matchingType = (PuzzlePiece.eMatchingPieceType)System.Enum.Parse(typeof(PuzzlePiece.eMatchingPieceType), rewardData.ExtractValue<Hashtable, string>("MatchingPieceType", string.Empty));
				raceReward.puzzleSprite = rewardData.ExtractValue<Hashtable, string>("Sprite", string.Empty);
				raceReward.ticketPrefab = rewardData.ExtractValue<Hashtable, string>("TicketPrefab", string.Empty);
				Hashtable gifts = rewardData.ExtractValue<Hashtable, Hashtable>("Gifts", null);
				if (gifts != null) {
					// Without a Gifts table the reward keeps the empty list it was created with.
					raceReward.rewardsList = new List<RewardItem>();
					foreach (string item in gifts.Keys) {
						RewardItem ri = new RewardItem();
						// Each key is a gift type name and its value is the quantity, with 1 as
						// the default.
						ri.m_Quantity = gifts.ExtractValue<Hashtable, int>(item, 1);
						ri.m_GiftType = (zFriendFlixUser.GiftTypes)System.Enum.Parse(typeof(zFriendFlixUser.GiftTypes), item);
						raceReward.rewardsList.Add(ri);
					}
				}
				m_RaceRewards.Add(raceReward);
			}
			return true;
		}
		else {
			return false;
		}
	}
	
	/// <summary>
	/// Same as ParseLevelsRequiredData, except that the threshold comes from IncreasedPlayTimeHours
	/// and no TicketPrefab is read.
	/// </summary>
	private bool ParseIncreasedPlayTimeData(Hashtable tierData)
	{
		Hashtable rewardsContainer = tierData.ExtractValue<Hashtable, Hashtable>("Data", null);

		if (rewardsContainer != null) {
			m_RaceRewards.Clear();
			foreach(string rewardString in rewardsContainer.Keys) {
				Hashtable rewardData = rewardsContainer[rewardString] as Hashtable;
				int increasePlayTimeHours = rewardData.ExtractValue<Hashtable, int>("IncreasedPlayTimeHours", 0);
				RaceReward raceReward = new RaceReward();
				// The hour count is stored as levelsRequired, so every level-offset comparison
				// elsewhere uses this number.
				raceReward.levelsRequired = increasePlayTimeHours;
				raceReward.nodePrefab = rewardData.ExtractValue<Hashtable, string>("NodePrefab", string.Empty);
				raceReward.displayPrefab = rewardData.ExtractValue<Hashtable, string>("TreasureChestPrefab", string.Empty);
				raceReward.matchingType = (PuzzlePiece.eMatchingPieceType)System.Enum.Parse(typeof(PuzzlePiece.eMatchingPieceType), rewardData.ExtractValue<Hashtable, string>("MatchingPieceType", string.Empty));
				raceReward.puzzleSprite = rewardData.ExtractValue<Hashtable, string>("Sprite", string.Empty);

				Hashtable gifts = rewardData.ExtractValue<Hashtable, Hashtable>("Gifts", null);
				if (gifts != null) {
					raceReward.rewardsList = new List<RewardItem>();
					foreach (string item in gifts.Keys) {
						RewardItem ri = new RewardItem();
						ri.m_Quantity = gifts.ExtractValue<Hashtable, int>(item, 1);
						ri.m_GiftType = (zFriendFlixUser.GiftTypes)System.Enum.Parse(typeof(zFriendFlixUser.GiftTypes), item);
						raceReward.rewardsList.Add(ri);
					}
				}
				m_RaceRewards.Add(raceReward);
			}
			return true;
		}
		else {
			return false;
		}
	}

	/// <summary>
	/// Largest reward threshold, or 0 when there are no rewards.
	/// </summary>
	private int GetMaxLevelsRequired()
	{
		int maxLevels = 0;
		foreach (RaceReward reward in m_RaceRewards) {
			maxLevels = Math.Max(maxLevels, reward.levelsRequired);
		}
		return maxLevels;
	}

	/// <summary>
	/// Example: the player is at level index 40 and the largest threshold is 15, so the end index
	/// is 55; with levelCount 60 this returns true.
	/// </summary>
	public bool hasLevelsRequired()
	{
		// Step 1. Get the starting level index of the race.  Note this is relative to the player and not the map
		int levelIndex = Game.Get.progressTracking.maxLevel.levelInfo.levelIndex;

		// Step 2. Add to that the levels required needed to green level
		int endLevelIndex = GetMaxLevelsRequired() + levelIndex;
		
		// Step 3. Check if this is less than the total number of nodes in the map
		return endLevelIndex < Game.Get.puzzleLevelGame.levelCount;
	}

	public bool raceSectionHasViralGate()
	{
		// Checked only before a fresh run starts, while the race section is still to be placed
		// from the player's current position.
		if (!m_bSkipViralGates && m_bNeedsInitialization)
		{
			// Step 1. Get the starting node index of the race.  Note this is relative to the player and not the map
			int levelIndex = Game.Get.progressTracking.maxLevel.levelInfo.levelIndex;
			
			// Step 2. Add to that the levels required needed to green level
			int endLevelIndex = GetMaxLevelsRequired() + levelIndex;
			
			// Step 3. Retrieve the node index
			int count = 0;
			int nodeIndex = Game.Get.progressTracking.maxLevel.nodeIndex;
			int endNodeIndex = 0;
			// Walks every node across chapters with a global counter, looking for the node whose
			// level index equals the race's end level.
			foreach (PuzzleLevelSet chapter in Game.Get.puzzleLevelGame.m_Chapters)
			{
				for (int i = 0; i < chapter.nodeCount; i++)
				{
					int tempLevelIndex = Game.Get.puzzleLevelGame.GetNodeLevelIndex(count);
					if (tempLevelIndex == endLevelIndex)
					{
						// We have found the end node index
						endNodeIndex = count;
					}
					count++;
				}
				
				// We have found the end node index
				if (endNodeIndex != 0)
				{
					break;
				}
			}
			
			// Check the nodes of the race section for a viral gate
			for (int i = nodeIndex; i < endNodeIndex; i++)
			{
				if (Game.Get.puzzleLevelGame.IsNodeViralGate(i))
				{
					return true;
				}
			}
		}
		return false;
	}

	#region Race Progress

	/// <summary>
	/// One JSON array under this key holds progress entries for all race events, each tagged with
	/// its UniqueID.
	/// </summary>
	const string SAVE_KEY = "RaceEventSaveData";

	/// <summary>
	/// When no entry matches, the fields keep their parsed or default values.
	/// </summary>
	void LoadRaceProgress()
	{
		// Get the save array and iterate over it
		ArrayList raceProgressArray = new ArrayList();
		string strData = zCurrentUser.instance.getString( SAVE_KEY, string.Empty, UserDataStore.LocalAndServer );
		if( !string.IsNullOrEmpty( strData ) )
		{
			raceProgressArray = ZMiniJSON.Decode( strData, ZMiniJSON.EJSONNumberDecoding.eDecodeAsDouble ) as ArrayList;
			foreach (Hashtable raceProgressHash in raceProgressArray) {
				if (string.Equals(raceProgressHash.ExtractValue<Hashtable, string>("UniqueID", string.Empty), m_sUniqueID)) {
					Unserialize(raceProgressHash);
					break;
				}
			}
		}
	}
	
	/// <summary>
	/// Reads the whole array, overwrites this race's entry in place or appends a new one, then
	/// writes the array back so other races' entries survive.
	/// </summary>
	void SaveRaceProgress()
	{
		// Get the save array and iterate over it
		ArrayList raceProgressArray = new ArrayList();
		bool raceProgressFound = false;
		string strData = zCurrentUser.instance.getString( SAVE_KEY, string.Empty, UserDataStore.LocalAndServer );
		if( !string.IsNullOrEmpty( strData ) )
		{
			raceProgressArray = ZMiniJSON.Decode( strData, ZMiniJSON.EJSONNumberDecoding.eDecodeAsDouble ) as ArrayList;
			foreach (Hashtable raceProgressHash in raceProgressArray) {
				if (string.Equals(raceProgressHash.ExtractValue<Hashtable, string>("UniqueID", string.Empty), m_sUniqueID)) {
					Serialize(raceProgressHash);
					raceProgressFound = true;
					break;
				}
			}
		}
		
		// Not found so a new race is being started
		if (raceProgressFound == false) {
			Hashtable raceProgressHash = new Hashtable();
			Serialize(raceProgressHash);
			raceProgressArray.Add(raceProgressHash);
		}
		
		strData = ZMiniJSON.Encode(raceProgressArray, false );
		
		if ( !string.IsNullOrEmpty( strData ) )
		{
			// Update character save
			zCurrentUser.instance.setString( SAVE_KEY, strData, UserDataStore.LocalAndServer );
			// Saves to both local and server stores after each progress change.
			zCurrentUser.instance.save( UserDataStore.LocalAndServer );
		}
	}

	/// <summary>
	/// Example: with start index 40, a reward needing 10 levels matches when level 50 is unlocked.
	/// Only the first match is used, a later match replaces any pending index, and nothing is saved
	/// when no reward matches.
	/// </summary>
	public void PuzzleSuccess(int levelUnlockedIndex) {
		RaceReward levelsRequiredReward = m_RaceRewards.Find(r => r.levelsRequired + m_nStartLevelIndex == levelUnlockedIndex);
		if (levelsRequiredReward != null) {
			m_nPendingRewardIndex = m_RaceRewards.IndexOf (levelsRequiredReward);
			SaveRaceProgress();
		}
	}
	
	public bool HasPendingReward() {
		return m_nPendingRewardIndex != -1;
	}

	/// <summary>
	/// Uses the same start-plus-threshold match as PuzzleSuccess and gives the first matching
	/// position, or -1 with false.
	/// </summary>
	public bool RewardsContainsLevelIndex(int levelIndex, ref int rewardIndex) {
		for (int i = 0; i < m_RaceRewards.Count; i++) {
			if (m_RaceRewards[i].levelsRequired + m_nStartLevelIndex == levelIndex) {
				rewardIndex = i;
				return true;
			}
		}
		
		rewardIndex = -1;
		return false;
	}

	/// <summary>
	/// Does nothing unless a reward is pending. It grants every gift of that reward and marks the
	/// reward completed.
	/// </summary>
	public void CollectReward() {
		if (m_nPendingRewardIndex != -1) {
			RaceReward reward = m_RaceRewards[m_nPendingRewardIndex];
			// Auto-accept the gift
			foreach (RewardItem thisReward in reward.rewardsList) {
				zFriendFlixUser.acceptGift(thisReward.m_GiftType, thisReward.m_Quantity, true);
			}
			reward.completed = true;
			
			RaceReward findIncomplete = m_RaceRewards.Find(r => !r.completed);
			// When no reward is left incomplete, the race is finished and the next activation will
			// start a fresh run.
			if (findIncomplete == null)	{
				m_bRaceCompleted = true;
				m_LastRaceFinishTime = NetworkTime.localNow ?? DateTime.Now;
				m_bNeedsInitialization = true;
			}
			
			// Cleared after collecting so the same reward cannot be granted twice.
			m_nPendingRewardIndex = -1;
			SaveRaceProgress();
		}
	}

	public void SetHasSeenLuanchPopup(bool show) {
		m_bHasSeenLaunchPopup = show;
		SaveRaceProgress();
	}

	/// <summary>
	/// Saves every time, but resets state only on a fresh start.
	/// </summary>
	public void ActivateEvent()
	{
		// Fresh start on this event just occurred
		if (m_bNeedsInitialization == true)
		{
			// Thresholds count from this level. Fixed-date mode keeps config dates and does not
			// clear completion flags.
			m_nStartLevelIndex = Game.Get.progressTracking.maxLevel.levelInfo.levelIndex;
			if (m_bEndlessMode)
			{
				// Set initial values
				m_bRaceCompleted = false;
				m_RaceRewards.ForEach(rr => rr.completed = false);
				m_StartTime = NetworkTime.localNow ?? DateTime.Now;
				// Example: a start at 10:00 with a duration of 48 gives an end at 10:00 two days
				// later.
				m_EndTime = m_StartTime.Add(new TimeSpan(m_nRaceDuration, 0, 0));
			}
			m_nPendingRewardIndex = -1;
			m_bNeedsInitialization = false;
			m_bHasSeenLaunchPopup = false;
		}

		SaveRaceProgress();
	}

	/// <summary>
	/// Ends the run at the current network time, or local time if none is available, and flags the
	/// next activation to start fresh.
	/// </summary>
	public void DeactivateEvent()
	{
		m_bRaceCompleted = true;
		m_LastRaceFinishTime = NetworkTime.localNow ?? DateTime.Now;
		m_bNeedsInitialization = true;
		SaveRaceProgress();
	}
	#endregion
}

/// <summary>
/// levelsRequired is an offset from the race's start level index, or an hour count for the
/// play-time tier. Only completed is persisted.
/// </summary>
public class RaceReward
{
	public bool completed = false;
	public int levelsRequired;
	public string nodePrefab;
	public string displayPrefab;
	public PuzzlePiece.eMatchingPieceType matchingType;
	public string puzzleSprite;
	public string ticketPrefab;
	public List<RewardItem> rewardsList = new List<RewardItem>();
}
