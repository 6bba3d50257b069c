/*
 * Builds the daily challenge events described by game config entries and keeps at most one of them
 * active. The list is rebuilt when the config first loads, when it is updated, and when an asset
 * bundle manifest update completes. Each rebuild turns off fetching for the bundles of the
 * previous events, then parses the entries again and tries to activate one. The active event is
 * told when puzzles start, succeed or fail. DailyChallengeEventComplete clears the active event so
 * that another can be picked. UI classes reach the active event through the static instance, which
 * is only set while this component is enabled.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using zHashtable = System.Collections.Hashtable;

public class DailyChallengeEventManager : MonoBehaviour {
	/** Instance. */
	public static DailyChallengeEventManager instance { get; private set; }
	
	/** The current active event */
	public DailyChallengeEvent m_ActiveEvent { get; private set; }
	
	/** Constants */
	private const string DAILY_CHALLENGE_EVENT_MANAGER_CONFIG_PREFIX = "DailyChallengeEvent";
	
	/** Included events */
	private List<DailyChallengeEvent> m_DailyChallengeEvents;
	
	/** ZEventBank | events that this class may respond to */
	private ZEventBank m_EventBank;
	
	/** Objective description strings */
	private Dictionary<Stat.StatType, string> m_objectiveDescriptions;
	
	/// <summary>
	/// Unity runs Awake before OnEnable, so the list exists before any listener can trigger a
	/// rebuild. BuildChallengeEvents calls Clear on it without a null guard.
	/// </summary>
	void Awake() {
		m_DailyChallengeEvents = new List<DailyChallengeEvent>();
		
		GameConfig.ExecuteAfterLoad(OnGameConfigLoaded);
	}
	
	void OnEnable() {
		instance = this;
		
		// A new bank is built on each enable and emptied on disable, so the three subscriptions
		// only last while the component is enabled.
		m_EventBank = new ZEventBank(new ZEventBank.ListenerSet[] {
			ZEventBank.Listener<GameConfigUpdatedEvent>(OnGameConfigUpdateEvent),
			ZEventBank.Listener<ZAssetBundleManifestUpdateComplete>(OnManifestUpdateComplete),
			ZEventBank.Listener<PuzzlePresentationEvent>(OnPuzzlePresentationEvent)
		});
	}
	
	void OnDisable() {
		instance = null;
		
		m_EventBank.RemoveAll();
	}
	
	private void OnManifestUpdateComplete(ZAssetBundleManifestUpdateComplete e) {
		BuildChallengeEvents();
	}
	
	private void OnGameConfigLoaded() {
		BuildChallengeEvents();
	}
	
	private void OnGameConfigUpdateEvent(GameConfigUpdatedEvent e) {
		BuildChallengeEvents();
	}
	
	/** Find and build all daily challenge events */
	private void BuildChallengeEvents() {
		// Fetching is switched off for every bundle named by the old events before the list is
		// cleared, because their names are lost afterwards. Null or empty bundle names are
		// skipped.
		if (m_DailyChallengeEvents != null) {
			for (int i = 0; i < m_DailyChallengeEvents.Count; ++i) {
				if (m_DailyChallengeEvents[i].m_sAssetBundles != null) {
					foreach (string sAssetBundle in m_DailyChallengeEvents[i].m_sAssetBundles) {
						if (!string.IsNullOrEmpty(sAssetBundle)) {
							ZAssetBundleSystem.SetFetch(sAssetBundle, false);
						}
					}
				}
			}
		}
		
		m_DailyChallengeEvents.Clear();
		
		// Each entry is a key/value string pair whose value is JSON, with numbers decoded as
		// double. Entries that do not decode to an object, or that ParseHashtable rejects, are
		// dropped silently.
		IEnumerator keys = GameConfig.GetPrefixSet(DAILY_CHALLENGE_EVENT_MANAGER_CONFIG_PREFIX).GetEnumerator();
		while (keys.MoveNext()) {
			
			KeyValuePair<string, string> keyValue = (KeyValuePair<string, string>) keys.Current;
			
			zHashtable decodedHashtable = ZMiniJSON.Decode(keyValue.Value, ZMiniJSON.EJSONNumberDecoding.eDecodeAsDouble) as zHashtable;
			if (decodedHashtable != null) {
				DailyChallengeEvent dce = new DailyChallengeEvent();
				if (dce.ParseHashtable(decodedHashtable)) {
					m_DailyChallengeEvents.Add(dce);
				}
			}
		}
		
		// The rebuild does not reset m_ActiveEvent, so while an event is active this call leaves
		// it in place and does not search the new list.
		AttemptActivateDailyChallengeEvent();
	}
	
	private bool IsInDateRange(DailyChallengeEvent dce) {
		// Both comparisons are strict and use the local clock, so an event is out of range at
		// exactly its start or end time.
		return dce.m_StartDate < DateTime.Now && dce.m_EndDate > DateTime.Now;
	}
	
	/// <summary>
	/// Each event's saved progress is loaded before checking it, since the completed flag comes
	/// from that save. The loop stops at the first qualifying event, which stays in m_ActiveEvent.
	/// </summary>
	private void AttemptActivateDailyChallengeEvent() {
		if (m_ActiveEvent == null) {
			foreach (DailyChallengeEvent dce in m_DailyChallengeEvents) {
				dce.LoadDailyChallengeEventProgress();
				// An event must pass all three tests: the user's minimum level, the date range and
				// not being completed. Only events up to the first match have their progress
				// loaded.
				if (LiveOpsCommon.IsUserAtMinLevel(dce.m_nMinLevel) && IsInDateRange(dce) && !dce.m_bCompleted) {
					m_ActiveEvent = dce;
					dce.ActivateChallengeEvent();
					break;
				}
			}
		}
	}
	
	
	/** Handle completed daily challenge events */
	public void DailyChallengeEventComplete() {
		// This must be cleared first, because AttemptActivateDailyChallengeEvent does nothing
		// while an event is active. The finished event stays in the list, so whether it is picked
		// again depends on the m_bCompleted value that reloading its progress produces.
		m_ActiveEvent = null;
		
		// Clear out any existing daily event UI elements
		if (Map.Get) {
			Map.Get.DestroyDailyChallengeUI();
		}
		
		// Find a new event if any exist
		AttemptActivateDailyChallengeEvent();
	}
	
	/// <summary>
	/// Merges the saved event list from device and server into oUserData. With both present, each
	/// local row is matched to a server row by UniqueID: progress per challenge and ChallengeIndex
	/// take the larger value, and each flag is true if either side has it. Server rows with no
	/// local match are kept as they are. With only one side present, its string is copied unchanged.
	/// </summary>
	public static void MergeChallengeData(ZUserData oLocalData, ZUserData oServerData, Dictionary<string, object> oUserData) {
		// Both sides are read under the same key. A missing value comes back as an empty string,
		// which counts as no data below.
		string challengeSaveDataLocal = oLocalData.getString("DailyChallengeEventSaveData", string.Empty);
		string challengeSaveDataServer = oServerData.getString("DailyChallengeEventSaveData", string.Empty);
		
		bool hasLocalData = !string.IsNullOrEmpty(challengeSaveDataLocal);
		bool hasServerData = !string.IsNullOrEmpty(challengeSaveDataServer);
		
		// Each local row becomes exactly one row of finalSaveList, whether or not a server row
		// matches it.
		if (hasLocalData && hasServerData) {
			ArrayList saveDataListLocal = ZMiniJSON.Decode(challengeSaveDataLocal, ZMiniJSON.EJSONNumberDecoding.eDecodeAsDouble) as ArrayList;
			ArrayList saveDataListServer = ZMiniJSON.Decode(challengeSaveDataServer, ZMiniJSON.EJSONNumberDecoding.eDecodeAsDouble) as ArrayList;
			
			ArrayList finalSaveList = new ArrayList();
			
			string finalSaveString = string.Empty;
			
			foreach (zHashtable saveDataLocal in saveDataListLocal) {
				
				bool bFoundMatch = false;
				
				// These defaults are what the merged row holds for any field that neither branch
				// below sets.
				double saveDataSystemVersion = 0;
				string saveDataUniqueID = string.Empty;
				ArrayList challengeSaveData = new ArrayList();
				int challengeIndex = 0;
				bool pendingRewards = false;
				bool pendingGoldReward = false;
				bool pendingNextChallengeWhenDateValid = false;
				bool challengeCompleted = false;
				bool hasSeenLaunchPopup = false;
				
				foreach (zHashtable saveDataServer in saveDataListServer) {
					// The first server row with an equal UniqueID is used, and the break at the
					// end stops the search there.
					if (string.Equals(saveDataLocal.ExtractValue("UniqueID", string.Empty), saveDataServer.ExtractValue("UniqueID", string.Empty))) {
						bFoundMatch = true;
						saveDataSystemVersion = saveDataLocal.ExtractValue("SystemVersion", 0d);
						saveDataUniqueID = saveDataLocal.ExtractValue("UniqueID", string.Empty);
						
						ArrayList challengeSaveDataLocalList = new ArrayList();
						JSONHelper.TryGetArray(saveDataLocal, "ChallengeSaveData", ref challengeSaveDataLocalList);
						
						ArrayList challengeSaveDataServerList = new ArrayList();
						JSONHelper.TryGetArray(saveDataServer, "ChallengeSaveData", ref challengeSaveDataServerList);
						
						if (challengeSaveDataLocalList != null && challengeSaveDataServerList != null) {
							
							// Max the progress.
							for (int i = 0; i < challengeSaveDataLocalList.Count; ++i) {
								zHashtable savedHashtable = new zHashtable();
								
								zHashtable saveDataLocalHashtable = challengeSaveDataLocalList[i] as zHashtable;
								zHashtable saveDataServerHashtable = challengeSaveDataServerList[i] as zHashtable;
								
								double maxProgress = Math.Max(saveDataLocalHashtable.ExtractValue("ChallengeCurrentAmount", 0d),
								                              saveDataServerHashtable.ExtractValue("ChallengeCurrentAmount", 0d));
								savedHashtable["ChallengeCurrentAmount"] = maxProgress;
								
								challengeSaveData.Add(savedHashtable);
							}
						}
						else if (saveDataListLocal != null) {
							challengeSaveData = challengeSaveDataLocalList;
						}
						else if (saveDataListServer != null) {
							challengeSaveData = challengeSaveDataServerList;
						}
						
						// Pick the latest challenge index.
						int challengeIndexLocal = saveDataLocal.ExtractValue("ChallengeIndex", 0);
						int challengeIndexServer = saveDataServer.ExtractValue("ChallengeIndex", 0);
						// The larger index wins, and a tie takes the server value, which is the
						// same number. For example, local 2 and server 4 give 4.
						challengeIndex = challengeIndexLocal <= challengeIndexServer ? challengeIndexServer : challengeIndexLocal;
						
						
						// Pick whether or not to stay pending for rewards.
						bool bLocalPendingRewards = saveDataLocal.ExtractValue("PendingReward", false);
						bool bServerPendingRewards = saveDataServer.ExtractValue("PendingReward", false);
						if (bLocalPendingRewards || bServerPendingRewards) {
							pendingRewards = true;
						}
						
						// Pick whether or not to stay pending for gold rewards.
						bool bLocalPendingGoldReward = saveDataLocal.ExtractValue("PendingGoldReward", false);
						bool bServerPendingGoldReward = saveDataServer.ExtractValue("PendingGoldReward", false);
						if (bLocalPendingGoldReward || bServerPendingGoldReward) {
							pendingGoldReward = true;
						}
						
						// Pick whether or not we still want to wait for the date and time to be fetched.
						bool bLocalPendingNextChallengeWhenDateValid = saveDataLocal.ExtractValue("PendingNextChallengeWhenDateValid", false);
						bool bServerPendingNextChallengeWhenDateValid = saveDataServer.ExtractValue("PendingNextChallengeWhenDateValid", false);
						if (bLocalPendingNextChallengeWhenDateValid || bServerPendingNextChallengeWhenDateValid) {
							pendingNextChallengeWhenDateValid = true;
						}
						
						// Pick whether or not the challenge is completed.
						bool bLocalChallengeCompleted = saveDataLocal.ExtractValue("ChallengeCompleted", false);
						bool bServerChallengeCompleted = saveDataServer.ExtractValue("ChallengeCompleted", false);
						if (bLocalChallengeCompleted || bServerChallengeCompleted) {
							challengeCompleted = true;
						}
						
						// Pick whether or not the challenge has the 'Seen' for launching the game.
						bool bLocalHasSeenLaunchPopup = saveDataLocal.ExtractValue("HasSeenLaunchPopup", false);
						bool bServerHasSeenLaunchPopup = saveDataServer.ExtractValue("HasSeenLaunchPopup", false);
						if (bLocalHasSeenLaunchPopup || bServerHasSeenLaunchPopup) {
							hasSeenLaunchPopup = true;
						}
						
						break;
					}
				}
				
				// An unmatched local row is copied field by field. Any key missing from it falls
				// back to the default passed to ExtractValue.
				if (!bFoundMatch) {
					saveDataSystemVersion = saveDataLocal.ExtractValue("SystemVersion", 0d);
					saveDataUniqueID = saveDataLocal.ExtractValue("UniqueID", string.Empty);
					challengeIndex = saveDataLocal.ExtractValue("ChallengeIndex", 0);
					pendingRewards = saveDataLocal.ExtractValue("PendingReward", false);
					pendingGoldReward = saveDataLocal.ExtractValue("PendingGoldReward", false);
					pendingNextChallengeWhenDateValid = saveDataLocal.ExtractValue("PendingNextChallengeWhenDateValid", false);
					challengeCompleted = saveDataLocal.ExtractValue("ChallengeCompleted", false);
					hasSeenLaunchPopup = saveDataLocal.ExtractValue("HasSeenLaunchPopup", false);
					
					ArrayList challengeSaveDataList = new ArrayList();
					JSONHelper.TryGetArray(saveDataLocal, "ChallengeSaveData", ref challengeSaveDataList);
					
					challengeSaveData = challengeSaveDataList;
				}
				
				// The row is rebuilt from these nine keys alone, so any other key stored in a
				// saved row is not carried into the merged data.
				zHashtable saveDataRow = new zHashtable {
					{"SystemVersion", saveDataSystemVersion},
					{"UniqueID", saveDataUniqueID},
					{"ChallengeSaveData", challengeSaveData},
					{"ChallengeIndex", challengeIndex},
					{"PendingReward", pendingRewards},
					{"PendingGoldReward", pendingGoldReward},
					{"PendingNextChallengeWhenDateValid", pendingNextChallengeWhenDateValid},
					{"ChallengeCompleted", challengeCompleted},
					{"HasSeenLaunchPopup", hasSeenLaunchPopup}
				};
				
				finalSaveList.Add(saveDataRow);
			}
			
			saveDataListServer.AddEntriesMissingFrom(saveDataListLocal, "UniqueID", finalSaveList);
			
			finalSaveString = ZMiniJSON.Encode(finalSaveList, false);
			
			// Dictionary.Add throws if oUserData already holds this key, so the caller must not
			// have filled it in beforehand.
			oUserData.Add("DailyChallengeEventSaveData", finalSaveString);
		}
		else if (hasLocalData) {
			oUserData.Add("DailyChallengeEventSaveData", challengeSaveDataLocal);
		}
		else if (hasServerData) {
			oUserData.Add("DailyChallengeEventSaveData", challengeSaveDataServer);
		}
	}
	
	private void OnPuzzlePresentationEvent(PuzzlePresentationEvent e) {
		// Other presentation event types are ignored, and each handled case does nothing when no
		// event is active.
		switch(e.type) {
			case PuzzlePresentationEvent.types.Starting:
			{
				if (m_ActiveEvent != null) {
					m_ActiveEvent.PuzzleStart();
				}
				break;
			}
			
			case PuzzlePresentationEvent.types.RoundOverGoalAchieved: {
				if (m_ActiveEvent != null) {
					m_ActiveEvent.PuzzleSuccess();
				}
				break;
			}
			
			case PuzzlePresentationEvent.types.RoundOverGoalFailed: {
				if (m_ActiveEvent != null) {
					m_ActiveEvent.PuzzleFailed();
				}
				break;
			}
		}
	}
}
