/*
 * Loads timed pop-up messages from game config entries whose keys start with "DynamicMessage". It
 * decides which message to show for a content placement or as a map button, and records each
 * showing in per-user save data. BuildMessages rebuilds the message list when the config loads or
 * updates, or when the asset bundle manifest finishes updating, and moves bundle fetching over to
 * the new messages. A content placement event starts a coroutine that asks GetFirstRelevantMessage
 * for a message, shows its popup, waits for it to close and asks again. Each showing goes through
 * PreparePopupData, which updates the JSON array stored under "DynamicMessageSaveData";
 * MergeDynamicMessageData reconciles the local and server copies of that array.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Scene component reached through the static instance, which is set only while the component is
/// enabled and is null otherwise.
/// </summary>
public class DynamicMessagingSystem : MonoBehaviour
{
	///////////////////////////////////////////////////////////////////////////////
	// Public Properties
	///////////////////////////////////////////////////////////////////////////////
	public static DynamicMessagingSystem instance { get; private set; }
	
	///////////////////////////////////////////////////////////////////////////////
	// Member Variables
	///////////////////////////////////////////////////////////////////////////////
	private ZEventBank m_EventBank;
	/// <summary>
	/// Holds the parsed config messages in config order. BuildMessages clears and refills it, and
	/// every lookup walks it front to back, so earlier entries win.
	/// </summary>
	private List<DynamicMessage> m_oCurrentMessages = new List<DynamicMessage>();
	
	///////////////////////////////////////////////////////////////////////////////
	// Defines
	///////////////////////////////////////////////////////////////////////////////
	private const double DYNAMIC_MESSAGE_SYSTEM_VERSION = 1;
	/// <summary>
	/// Every GameConfig entry under this prefix is decoded as one message's JSON object.
	/// </summary>
	private const string DYNAMIC_MESSAGE_CONFIG_PREFIX = "DynamicMessage";
	
	// Save Data
	private const string FIRST_TIME_SEEN_KEY = "FirstTimeSeen";
	/// <summary>
	/// Along with "UniqueID", "SystemVersion" and HasReceivedGifts, these are the six fields of
	/// each record in the saved JSON array. UpdateSaveData and the merge rebuild records with
	/// exactly these fields.
	/// </summary>
	private const string LAST_TIME_SEEN_KEY = "LastTimeSeen";
	private const string NUM_TIMES_SEEN_KEY = "NumTimesSeen";
	private const string HAS_RECEIVED_GIFTS_KEY = "HasReceivedGifts";
	
	// Config Data
	private const string SHOW_FREQUENCY_HOURS_KEY = "ShowFrequencyHours";
	/// <summary>
	/// Read into DynamicMessage.TotalTimesToShow and defaults to 0 when the key is absent.
	/// </summary>
	private const string TOTAL_NUMBERS_TIMES_SHOWN_MAX_KEY = "TotalNumberTimesShownMax";
	private const string GIFTED_ITEMS_KEY = "GiftedItems";
	private const string PREFAB_NAME_KEY = "PrefabName";
	private const string REQUIRE_DYNAMIC_PREFAB_KEY = "RequireDynamicPrefab";
	private const string PLACEMENT_CONTEXTS_KEY = "PlacementContexts";

	// Map Button
	private const string SHOW_MAP_BUTTON_KEY = "ShowMapButton";
	private const string MAP_BUTTON_PREFAB_KEY = "MapButtonPrefab";
	
	// Gifted Items
	private const string GIFT_KEY = "gift";
	private const string QUANTITY_KEY = "quantity";
	private const string GIFT_MESSAGE_KEY = "GiftMessage";
	/// <summary>
	/// Given to every created GiftParameters as its text key, whatever GiftMessage the config
	/// holds.
	/// </summary>
	private const string MAP_REWARD_STRING_KEY = "#MapReward_PostCollect_Title";
	
	// Deprecated keys
	private const string MESSAGE_ID_KEY_DEPRECATED = "MessageID";
	
	///////////////////////////////////////////////////////////////////////////////
	// Public Classes
	///////////////////////////////////////////////////////////////////////////////
	public class DynamicMessage
	{
		/// <summary>
		/// Always at least DYNAMIC_MESSAGE_SYSTEM_VERSION, because TryAddMessage drops older
		/// entries.
		/// </summary>
		public double SystemVersion;
		public string UniqueID;
		/// <summary>
		/// GetFirstRelevantMessage recognises "StartAndEndDates" and "DurationAndHardEndDate"; a
		/// message with any other value is never returned from there.
		/// </summary>
		public string TimeMethod;
		/// <summary>
		/// The three dates are stored as UTC by TryAddMessage and converted to local time at check
		/// time when UseLocalTime is set.
		/// </summary>
		public System.DateTime StartDate;
		public System.DateTime EndDate;
		/// <summary>
		/// Hours a message stays eligible after its first recorded view, capped by HardEndDate.
		/// </summary>
		public double DurationToShowHours;
		public System.DateTime HardEndDate;
		/// <summary>
		/// When true, checks compare local-converted dates against NetworkTime.localNow, or against
		/// UtcNow if that is null.
		/// </summary>
		public bool UseLocalTime;
		public double ShowFrequencyHours;
		public int TotalTimesToShow;
		public List<GiftParameters> GiftedItems = new List<GiftParameters>();
		public string[] AssetBundles;
		public string PrefabName;
		public bool RequireDynamicPrefab;
		public bool ShowMapButton;
		public string MapButtonPrefab;
		/// <summary>
		/// A null list matches only calls without a placement; an empty list matches every call,
		/// with or without a placement.
		/// </summary>
		public System.Collections.ArrayList PlacementContexts = new System.Collections.ArrayList();
		/// <summary>
		/// Compared through LiveOpsCommon.IsUserAtMinLevel before any other check in both
		/// GetFirstRelevantMessage and BuildMapButtons.
		/// </summary>
		public int MinLevel;
		
		public DynamicMessage(double dSystemVersion, string sUniqueID, string sTimeMethod, System.DateTime oStartDate, System.DateTime oEndDate, double fDurationToShowHours, System.DateTime oHardEndDate, bool bUseLocalTime, double fShowFrequencyHours, int iTotalTimesToShow, List<GiftParameters> oGiftedItems, string[] sAssetBundles, string sPrefabName, bool bRequireDynamicPrefab, System.Collections.ArrayList contexts, bool bShowMapButton, string sMapButtonPrefab, int nMinLevel) {
			SystemVersion = dSystemVersion;
			UniqueID = sUniqueID;
			TimeMethod = sTimeMethod;
			StartDate = oStartDate;
			EndDate = oEndDate;
			DurationToShowHours = fDurationToShowHours;
			HardEndDate = oHardEndDate;
			UseLocalTime = bUseLocalTime;
			ShowFrequencyHours = fShowFrequencyHours;
			TotalTimesToShow = iTotalTimesToShow;
			GiftedItems = oGiftedItems;
			// The bundle names are copied into a new array, while GiftedItems and
			// PlacementContexts keep the caller's objects.
			if(sAssetBundles != null) {
				AssetBundles = new string[sAssetBundles.Length];
				sAssetBundles.CopyTo(AssetBundles, 0);
			}
			PrefabName = sPrefabName;
			RequireDynamicPrefab = bRequireDynamicPrefab;
			PlacementContexts = contexts;
			ShowMapButton = bShowMapButton;
			MapButtonPrefab = sMapButtonPrefab;
			MinLevel = nMinLevel;
		}
		
		/// <summary>
		/// Used by BuildMapButtons. It takes the message's save record, or null if there is none,
		/// and returns true if either the start/end window or the duration/hard-end window is open.
		/// </summary>
		public bool InDateRange(System.Collections.Hashtable oDict) {
			System.DateTime now = System.DateTime.UtcNow;
			// The current time stays UTC unless local time is wanted and the network clock has a
			// value.
			if(UseLocalTime && NetworkTime.localNow != null) {
				now = (System.DateTime)NetworkTime.localNow;
			}
			
			// With UseLocalTime off, the stored UTC dates are compared as they are.
			System.DateTime localStart = !UseLocalTime ? StartDate : System.TimeZone.CurrentTimeZone.ToLocalTime(StartDate);
			System.DateTime localEnd = !UseLocalTime ? EndDate : System.TimeZone.CurrentTimeZone.ToLocalTime(EndDate);		
			System.DateTime localHardEnd = !UseLocalTime ? HardEndDate : System.TimeZone.CurrentTimeZone.ToLocalTime(HardEndDate);		
            
			bool isFirstTimeInPeriod = false;
			// With no record the message has not been viewed, so only the hard end limits it.
			if(oDict == null) {
				isFirstTimeInPeriod = (now < localHardEnd);
			} else {
				string sFirstTimeSeen = oDict.ExtractValue<System.Collections.Hashtable, string>(FIRST_TIME_SEEN_KEY, string.Empty);
				System.DateTime firstTimeSeen;
				if(System.DateTime.TryParse(sFirstTimeSeen, out firstTimeSeen)) {
					firstTimeSeen = !UseLocalTime ? firstTimeSeen : System.TimeZone.CurrentTimeZone.ToLocalTime(firstTimeSeen);
					
					// In the duration mode, a message stays in range for DurationToShowHours after
					// the first view, and never past the hard end. For example, a first view at
					// 12:00 with 6 hours and a hard end at 20:00 keeps it in range until 18:00.
					isFirstTimeInPeriod = (now < localHardEnd && now < firstTimeSeen.AddHours(DurationToShowHours));
				} else {
					// An empty or unparseable FirstTimeSeen is treated like a missing record.
					isFirstTimeInPeriod = (now < localHardEnd);
				}
			}
			
			// Both bounds are strict, so a message is out of range at exactly StartDate or
			// EndDate.
			bool isInValidPeriod = (now > localStart && now < localEnd);
			
			// TimeMethod is not consulted, so a message passes if either window is open.
			return isInValidPeriod || isFirstTimeInPeriod;
		}
	}
	
	///////////////////////////////////////////////////////////////////////////////
	// MonoBehaviour Functions
	///////////////////////////////////////////////////////////////////////////////
	private void Awake() {
		// Messages are built once the game config has loaded. Later rebuilds come from the events
		// registered in OnEnable.
		GameConfig.ExecuteAfterLoad(OnGameConfigLoaded);
	}
	
	private void OnEnable() {
		// Only one enabled component is reachable at a time; the most recently enabled one wins.
		instance = this;
		
		// Set up event handlers
		m_EventBank = new ZEventBank(
			ZEventBank.Listener<GameConfigUpdatedEvent>(OnGameConfigUpdateEvent),
			ZEventBank.Listener<ZAssetBundleManifestUpdateComplete>(OnManifestUpdateComplete),
			ZEventBank.Listener<ContentPlacementEvent>(OnContentPlacementEvent));
	}
	
	private void OnDisable() {
		instance = null;
		// Unregisters the listeners created in OnEnable; a fresh ZEventBank is made on each
		// enable.
		m_EventBank.RemoveAll();
	}
	
	///////////////////////////////////////////////////////////////////////////////
	// General Public Functions
	///////////////////////////////////////////////////////////////////////////////
	
	public DynamicMessage GetMessage(string id) {
		// Linear search returning the first message with a matching UniqueID, or null when none
		// matches.
		foreach (DynamicMessage dm in m_oCurrentMessages) {
			if (dm.UniqueID == id) {
				return dm;
			}
		}

		return null;
	}

	/// <summary>
	/// Returns the first message, in config order, that passes the level, placement, bundle, time,
	/// view-count and frequency checks. A message with no save record gets a new zeroed record
	/// saved here and is returned at once.
	/// </summary>
	public DynamicMessage GetFirstRelevantMessage(string sPlacement = null) {
		if(m_oCurrentMessages.Count < 1) {
			return null;
		}
		
		System.Collections.ArrayList aDynamicMessageSaveData = new System.Collections.ArrayList();
		// Save data is a JSON array of records, one per message seen; it is read fresh on every
		// call so updates from PreparePopupData are visible.
		string sSaveData = zCurrentUser.instance.getString("DynamicMessageSaveData", string.Empty, UserDataStore.LocalAndServer);
		if(!string.IsNullOrEmpty(sSaveData)) {
			aDynamicMessageSaveData = ZMiniJSON.Decode(sSaveData, ZMiniJSON.EJSONNumberDecoding.eDecodeAsDouble) as System.Collections.ArrayList;
		}
		
		foreach(DynamicMessage dm in m_oCurrentMessages) {
			if (LiveOpsCommon.IsUserAtMinLevel(dm.MinLevel) == false) {
				continue;
			}

			// Example: a message with contexts ["shop"] is skipped for a null placement and for
			// "map", and kept for "shop"; a message with an empty list is kept in all three cases.
			if(string.IsNullOrEmpty(sPlacement)) {
				//We do not have a placement, that means that this message has no placements.
				if(dm.PlacementContexts != null && dm.PlacementContexts.Count > 0) {
					continue;
				}
			} else {
				if(dm.PlacementContexts == null || (dm.PlacementContexts != null && dm.PlacementContexts.Count > 0 && !dm.PlacementContexts.Contains(sPlacement))) {
					continue;
				}
			}

			// Messages that need a dynamic prefab wait here until all their bundles are fetched.
			if(!AreAssetBundlesFetched(dm)) {
				continue;
			}

				
            // Created anew for each message, so it only records whether this message already had a
            // save record.
            List<string> messagesAdded = new List<string>();
            DateTime now = DateTime.UtcNow;
            if (dm.UseLocalTime && NetworkTime.localNow != null) {
                now = (DateTime)NetworkTime.localNow;
            }

            DateTime localStart = !dm.UseLocalTime ? dm.StartDate : TimeZone.CurrentTimeZone.ToLocalTime(dm.StartDate);
            DateTime localEnd = !dm.UseLocalTime ? dm.EndDate : TimeZone.CurrentTimeZone.ToLocalTime(dm.EndDate);
            DateTime localHardEnd = !dm.UseLocalTime ? dm.HardEndDate : TimeZone.CurrentTimeZone.ToLocalTime(dm.HardEndDate);

            bool isInValidPeriod = now > localStart && now < localEnd;
            bool isBeforeHardEndDate = now < localHardEnd;

            bool showInTime = false;
            // StartAndEndDates requires the open window. DurationAndHardEndDate only requires
            // being before the hard end here; the duration itself is checked against the record
            // below.
            switch (dm.TimeMethod) {
                case "StartAndEndDates":
                    showInTime = isInValidPeriod;                    
                    break;
                case "DurationAndHardEndDate":
                    showInTime = isBeforeHardEndDate;                    
                    break;
            }

            if (showInTime) {
                // Every record with this message's UniqueID is examined, so a duplicate record
                // gives another chance to pass.
                foreach (System.Collections.Hashtable messageDict in aDynamicMessageSaveData) {
                    string messageID = messageDict.ExtractValue<System.Collections.Hashtable, string>("UniqueID", string.Empty);

                    if (messageID == dm.UniqueID) {
                        string sFirstTimeSeen = messageDict.ExtractValue<System.Collections.Hashtable, string>(FIRST_TIME_SEEN_KEY, string.Empty);
                        System.DateTime firstTimeSeen;
                        // A failed parse leaves DateTime.MinValue, which the empty-string test
                        // below covers.
                        if (DateTime.TryParse(sFirstTimeSeen, out firstTimeSeen)) { }
                        firstTimeSeen = !dm.UseLocalTime ? firstTimeSeen : TimeZone.CurrentTimeZone.ToLocalTime(firstTimeSeen);

                        // A message not yet viewed (empty FirstTimeSeen) has not begun its
                        // duration, so it stays eligible until the hard end.
                        if (isInValidPeriod || string.IsNullOrEmpty(sFirstTimeSeen) || now < firstTimeSeen.AddHours(dm.DurationToShowHours)) {
                            int numShows = messageDict.ExtractValue<System.Collections.Hashtable, int>(NUM_TIMES_SEEN_KEY, 0);
                            // Example: TotalTimesToShow 3 with NumTimesSeen 3 stops the message.
                            // The default of 0 blocks every message that already has a record.
                            if (numShows < dm.TotalTimesToShow) {
                                string sLastTimeSeen = messageDict.ExtractValue<System.Collections.Hashtable, string>(LAST_TIME_SEEN_KEY, string.Empty);
                                System.DateTime lastTimeSeen;
                                if (DateTime.TryParse(sLastTimeSeen, out lastTimeSeen)) { }
                                lastTimeSeen = !dm.UseLocalTime ? lastTimeSeen : TimeZone.CurrentTimeZone.ToLocalTime(lastTimeSeen);

                                // Example: LastTimeSeen 10:00 yesterday with ShowFrequencyHours 24
                                // passes at 10:01 today. An empty LastTimeSeen parses to MinValue
                                // and always passes.
                                if (now > lastTimeSeen.AddHours(dm.ShowFrequencyHours)) {
                                    return dm;
                                }
                            }
                        }

                        // Marks the message as having a record even when it failed the checks, so
                        // no second record is created for it.
                        messagesAdded.Add(dm.UniqueID);
                    }
                }

                // Reached only for a message with no record. Saving the new record here lets
                // PreparePopupData find and increment it when the popup is shown.
                if (!messagesAdded.Contains(dm.UniqueID)) {
                    System.Collections.Hashtable messageDict = new System.Collections.Hashtable {
                            {"SystemVersion", dm.SystemVersion},
                            {"UniqueID", dm.UniqueID},
                            {NUM_TIMES_SEEN_KEY, 0},
                            {FIRST_TIME_SEEN_KEY, string.Empty},
                            {LAST_TIME_SEEN_KEY, string.Empty},
                            {HAS_RECEIVED_GIFTS_KEY, false}
                        };

                    aDynamicMessageSaveData.Add(messageDict);

                    string sData = ZMiniJSON.Encode(aDynamicMessageSaveData);
                    if (!string.IsNullOrEmpty(sData)) {
                        zCurrentUser.instance.setString("DynamicMessageSaveData", sData, UserDataStore.LocalAndServer);
                    }

                    // This first showing skips the count and frequency checks, because there is no
                    // record to check against.
                    return dm;
                }
            }
        }
		
		return null;
	}
	
	/// <summary>
	/// Adds one map HUD button per message that is level-eligible, flagged ShowMapButton, has its
	/// prefabs available when required, and is in range per InDateRange. View counts and show
	/// frequency are not checked here.
	/// </summary>
	public void BuildMapButtons() {
		foreach(DynamicMessage dm in m_oCurrentMessages) {
			if (LiveOpsCommon.IsUserAtMinLevel(dm.MinLevel) == false) {
				continue;
			}

			if(!dm.ShowMapButton) {
				continue;
			}

			// Both the popup prefab and the button prefab must be available only when
			// RequireDynamicPrefab is set.
			if(dm.RequireDynamicPrefab && (!Prefabber.IsAssetAvailable(dm.PrefabName) || !Prefabber.IsAssetAvailable(dm.MapButtonPrefab, true))) {
				continue;
			}
			
			System.Collections.ArrayList aDynamicMessageSaveData = new System.Collections.ArrayList();
			// Save data is re-read for each message that reaches this point; it is only read,
			// never written, in this method.
			string sSaveData = zCurrentUser.instance.getString("DynamicMessageSaveData", string.Empty, UserDataStore.LocalAndServer);
			if(!string.IsNullOrEmpty(sSaveData)) {
				aDynamicMessageSaveData = ZMiniJSON.Decode(sSaveData, ZMiniJSON.EJSONNumberDecoding.eDecodeAsDouble) as System.Collections.ArrayList;
			}
			
			System.Collections.Hashtable oDictOfInterest = null;
			foreach(System.Collections.Hashtable messageDict in aDynamicMessageSaveData) {
				string messageID = messageDict.ExtractValue<System.Collections.Hashtable, string>("UniqueID", string.Empty);
				
				if(messageID == dm.UniqueID) {
					oDictOfInterest = messageDict;
					break;
				}
			}
			
			// The first record with a matching UniqueID, or null, decides the duration window.
			if(!dm.InDateRange(oDictOfInterest)) {
				continue;
			}
			
			GameObject buttonPrefab = Prefabber.LoadGameObject(dm.MapButtonPrefab);
			if(buttonPrefab == null) {
				// The map's default dynamic message button is used when the message names no
				// loadable button prefab.
				buttonPrefab = Prefabber.LoadGameObject(Map.Get.m_UI.m_DefaultDynamicMessageMapButton);
			}
			
			if(buttonPrefab != null) {
				UIMapHUDDynamicButton button = buttonPrefab.GetComponent<UIMapHUDDynamicButton>();
				var newButton = Map.Get.m_pMapHUDComponent.AddButton(button);
				
				UIButtonZ newButtonZ = newButton.GetComponentInChildren<UIButtonZ>();
				// The button carries only the message ID, which GetMessage can resolve back to the
				// message.
				newButtonZ.m_StringData = dm.UniqueID;
			}
		}
	}
	
	/// <summary>
	/// Records one showing of dm: it increments NumTimesSeen, stamps LastTimeSeen with the current
	/// UTC time and sets FirstTimeSeen only once. bShouldGiveRewards is set true only on the first
	/// call for a record; otherwise it keeps the caller's value. With no save data or no matching
	/// record, nothing changes.
	/// </summary>
	public void PreparePopupData(DynamicMessage dm, ref bool bShouldGiveRewards) {
		string sSaveData = zCurrentUser.instance.getString("DynamicMessageSaveData", string.Empty, UserDataStore.LocalAndServer);
		if(!string.IsNullOrEmpty(sSaveData)) {
			System.Collections.ArrayList aDynamicMessageSaveData = ZMiniJSON.Decode(sSaveData, ZMiniJSON.EJSONNumberDecoding.eDecodeAsDouble) as System.Collections.ArrayList;
			foreach(System.Collections.Hashtable messageDict in aDynamicMessageSaveData) {
				if(string.Equals(messageDict.ExtractValue<System.Collections.Hashtable, string>("UniqueID", string.Empty), dm.UniqueID)) {
					int numShows = messageDict.ExtractValue<System.Collections.Hashtable, int>(NUM_TIMES_SEEN_KEY, 0);
					// Example: a record created by GetFirstRelevantMessage with 0 views becomes 1
					// here.
					messageDict[NUM_TIMES_SEEN_KEY] = numShows + 1;
					messageDict[LAST_TIME_SEEN_KEY] = System.DateTime.UtcNow.ToString(); 
					
					string sFirstTimeSeen = messageDict.ExtractValue<System.Collections.Hashtable, string>(FIRST_TIME_SEEN_KEY, string.Empty);
					// FirstTimeSeen starts the duration window, so it is written on the first
					// showing only.
					if(string.IsNullOrEmpty(sFirstTimeSeen)) {
						messageDict[FIRST_TIME_SEEN_KEY] = System.DateTime.UtcNow.ToString(); 
					}
					
					bool bHasReceivedGifts = messageDict.ExtractValue<System.Collections.Hashtable, bool>(HAS_RECEIVED_GIFTS_KEY, false);
					// The gift flag is set in the same save as the reward decision, so rewards are
					// granted once per message record.
					if(!bHasReceivedGifts) {
						bShouldGiveRewards = true;
						messageDict[HAS_RECEIVED_GIFTS_KEY] = true;
					}
					
					// Saved once per matching record, so duplicate records are each updated and
					// each written.
					string sData = ZMiniJSON.Encode(aDynamicMessageSaveData);
					if(!string.IsNullOrEmpty(sData)) {
						zCurrentUser.instance.setString("DynamicMessageSaveData", sData, UserDataStore.LocalAndServer);
					}
				}
			}
		}
	}

	///////////////////////////////////////////////////////////////////////////////
	// Event Handlers
	///////////////////////////////////////////////////////////////////////////////
	
	private void OnManifestUpdateComplete(ZAssetBundleManifestUpdateComplete e) {
		// The config loaded, config updated and manifest update complete handlers all rebuild the
		// whole list.
		BuildMessages();
	}

	private void OnGameConfigLoaded() {
        BuildMessages();
	}

	private void OnGameConfigUpdateEvent(GameConfigUpdatedEvent e) {
        BuildMessages();
	}

	/// <summary>
	/// Only the content action starts the popup sequence; other actions are ignored.
	/// </summary>
	private void OnContentPlacementEvent(ContentPlacementEvent e) {
        switch (e.action) {
            case ContentPlacementEvent.eActions.content:
                StartCoroutine(crShowDynamicMessagesForContentPlacement(e));
                break;
        }
	}
	
	/// <summary>
	/// Shows messages for one placement one after another until GetFirstRelevantMessage returns
	/// null. Each pass depends on PreparePopupData having updated the record, so counts and
	/// LastTimeSeen stop the same message from repeating.
	/// </summary>
	private IEnumerator crShowDynamicMessagesForContentPlacement(ContentPlacementEvent e) {
		DynamicMessage dm = GetFirstRelevantMessage(e.placement);
		
		while(dm != null) {
			GameObject popupInstance = ShowDynamicMessagePopupInternal(dm);
			// Unity's equality check treats a destroyed GameObject as null, so the wait ends once
			// the popup is destroyed. A null popup skips the wait.
			while(popupInstance != null) {
				yield return null;
			}
			
			// Example: with ShowFrequencyHours 0 and TotalTimesToShow 2, the same message is shown
			// twice in a row before this returns another message or null.
			dm = GetFirstRelevantMessage(e.placement);
		}
	}
	
	
	///////////////////////////////////////////////////////////////////////////////
	// Helper Functions
	///////////////////////////////////////////////////////////////////////////////
    private void BuildMessages() {
        // Stop fetching the bundles of any messages we may be tracking
        if (m_oCurrentMessages != null) {
            // Fetching is switched off for every old bundle first. TryAddMessage then switches it
            // back on for bundles that are still listed, so only bundles of current messages stay
            // requested.
            for (int i = 0; i < m_oCurrentMessages.Count; i++) {
                if (m_oCurrentMessages[i].AssetBundles != null) {
                    foreach (string sBundleName in m_oCurrentMessages[i].AssetBundles) {
                        if (!string.IsNullOrEmpty(sBundleName)) {
                            ZAssetBundleSystem.SetFetch(sBundleName, false);
                        }
                    }
                }
            }
        }
        
        m_oCurrentMessages.Clear();
		
		// Entries whose value does not decode to a JSON object are skipped.
		foreach(System.Collections.Generic.KeyValuePair<string, string> kvp in GameConfig.GetPrefixSet(DYNAMIC_MESSAGE_CONFIG_PREFIX)) {
			System.Collections.Hashtable messageInfo = ZMiniJSON.Decode(kvp.Value, ZMiniJSON.EJSONNumberDecoding.eDecodeAsDouble) as System.Collections.Hashtable;
			if(messageInfo != null) {
				TryAddMessage(messageInfo);
			}
		}
    }
	
	/// <summary>
	/// Parses one config object into a DynamicMessage, appends it and requests its asset bundles.
	/// Absent keys fall back to the defaults passed to ExtractValue.
	/// </summary>
	private void TryAddMessage(System.Collections.Hashtable oMessageInfo) {
		double dFileSystemVersion = oMessageInfo.ExtractValue<System.Collections.Hashtable, double>("SystemVersion", 0);
		// A missing SystemVersion reads as 0 and is rejected, as is anything below 1.
		if (dFileSystemVersion < DYNAMIC_MESSAGE_SYSTEM_VERSION) {
            return;
		}
		
		string sUniqueID = oMessageInfo.ExtractValue<System.Collections.Hashtable, string>("UniqueID", string.Empty);
		
		string sMethod = oMessageInfo.ExtractValue<System.Collections.Hashtable, string>("TimeMethod", string.Empty);
		
        string sStartLocal = oMessageInfo.ExtractValue<System.Collections.Hashtable, string>("StartDate", string.Empty);
		System.DateTime oStartDate;
		// A failed parse leaves DateTime.MinValue, which is then passed through ToUniversalTime.
		if(!System.DateTime.TryParse(sStartLocal, out oStartDate)) { }
		oStartDate = oStartDate.ToUniversalTime();

        string sEndLocal = oMessageInfo.ExtractValue<System.Collections.Hashtable, string>("EndDate", string.Empty);
		System.DateTime oEndDate;
		if(!System.DateTime.TryParse(sEndLocal, out oEndDate)) { }
		oEndDate = oEndDate.ToUniversalTime();
		
		double fDurationToShowHours = oMessageInfo.ExtractValue<System.Collections.Hashtable, double>("DurationToShowHours", 0);

        string sHardEndLocal = oMessageInfo.ExtractValue<System.Collections.Hashtable, string>("HardEndDate", string.Empty);
		System.DateTime oHardEndDate;
		if(!System.DateTime.TryParse(sHardEndLocal, out oHardEndDate)) { }
		oHardEndDate = oHardEndDate.ToUniversalTime();
		
		// Local-time checking is on unless the config sets it false.
		bool bUseLocalTime = oMessageInfo.ExtractValue<System.Collections.Hashtable, bool>("UseLocalTime", true);
		
		double fShowFrequencyHours = oMessageInfo.ExtractValue<System.Collections.Hashtable, double>(SHOW_FREQUENCY_HOURS_KEY, 0);
		
		int iTotalTimesToShow = oMessageInfo.ExtractValue<System.Collections.Hashtable, int>(TOTAL_NUMBERS_TIMES_SHOWN_MAX_KEY, 0);
		
        System.Collections.ArrayList aGiftedItems = null;
		List<GiftParameters> oGiftedItems = new List<GiftParameters>();
		if(oMessageInfo.ContainsKey(GIFTED_ITEMS_KEY)) {
			aGiftedItems = oMessageInfo[GIFTED_ITEMS_KEY] as System.Collections.ArrayList;
		}
		
		if(aGiftedItems != null) {
			// Each entry adds one slot; an entry without a gift, a GiftMessage or a positive
			// quantity adds null.
			foreach(System.Collections.Hashtable oDict in aGiftedItems) {
				oGiftedItems.Add(TryGetGiftItemData(oDict));
			}
		}

        System.Collections.ArrayList aAssetBundles = null;
        string[] sAssetBundles = null;
        // Entries that are not strings become null in the array, and the array length always
        // matches the config list.
        JSONHelper.TryGetArray(oMessageInfo, "AssetBundles", ref aAssetBundles);
        if (aAssetBundles != null) {
            sAssetBundles = new string[aAssetBundles.Count];
            for (int i = 0; i < aAssetBundles.Count; i++) {
                string sBundleName = aAssetBundles[i] as string;
                sAssetBundles[i] = sBundleName;
            }
        }

        string sPrefabName = oMessageInfo.ExtractValue<System.Collections.Hashtable, string>(PREFAB_NAME_KEY, string.Empty);

        // Defaults to true, so a message requires its bundles to be fetched unless the config says
        // otherwise.
        bool bRequireDynamicPrefab = oMessageInfo.ExtractValue(REQUIRE_DYNAMIC_PREFAB_KEY, true);

        // Null when absent, which limits the message to calls without a placement.
        System.Collections.ArrayList contexts = oMessageInfo.ExtractValue(PLACEMENT_CONTEXTS_KEY, (System.Collections.ArrayList)null);

        // Buttons 
        bool bShowMapButton = oMessageInfo.ExtractValue(SHOW_MAP_BUTTON_KEY, false);
        string sMapButtonPrefab = oMessageInfo.ExtractValue(MAP_BUTTON_PREFAB_KEY, string.Empty);

        int nMinLevel = oMessageInfo.ExtractValue("MinLevel", 0);

        DynamicMessage dm = new DynamicMessage(dFileSystemVersion, sUniqueID, sMethod, oStartDate, oEndDate, fDurationToShowHours, oHardEndDate, bUseLocalTime, fShowFrequencyHours, iTotalTimesToShow, oGiftedItems, sAssetBundles, sPrefabName, bRequireDynamicPrefab, contexts, bShowMapButton, sMapButtonPrefab, nMinLevel);
        // UniqueIDs are not checked for duplicates; both copies are kept and GetMessage returns
        // the first.
        m_oCurrentMessages.Add(dm);

        if(sAssetBundles != null) {
            foreach(string sBundleName in sAssetBundles) {
                if(!string.IsNullOrEmpty(sBundleName)) {
                    // Requests fetching for each named bundle; AreAssetBundlesFetched later checks
                    // the result.
                    ZAssetBundleSystem.SetFetch(sBundleName);
                }
            }
        }
    }

	/// <summary>
	/// Returns whatever TryCreateGiftItem gives, including null.
	/// </summary>
	private GiftParameters TryGetGiftItemData(System.Collections.Hashtable oDict) {
		GiftParameters oGift = TryCreateGiftItem(oDict);
		if(oGift != null) {
			return oGift;
		}
		
		return null;
	}
	
	private GiftParameters TryCreateGiftItem(System.Collections.Hashtable oDict) {
		string sGift = oDict.ExtractValue<System.Collections.Hashtable, string>(GIFT_KEY, string.Empty);
		int iQuantity = oDict.ExtractValue<System.Collections.Hashtable, int>(QUANTITY_KEY, 0);
		string sGiftMessage = oDict.ExtractValue<System.Collections.Hashtable, string>(GIFT_MESSAGE_KEY, string.Empty);
		
		// All three fields are required, although only the gift type and quantity reach the
		// created parameters.
		if(string.IsNullOrEmpty(sGift) || iQuantity < 1 || string.IsNullOrEmpty(sGiftMessage)) {
			return null;
		}
		
		// The gift name is mapped to a gift type through zFriendFlixUser.
		return new GiftParameters(zFriendFlixUser.instance.getGiftType(sGift), iQuantity, MAP_REWARD_STRING_KEY);
	}


    /// <summary>
    /// Rewrites a saved JSON array so that each record has exactly the six current fields. A record
    /// keyed by the older "MessageID" gets that value as its UniqueID, and any other keys are
    /// dropped. An empty string is left unchanged.
    /// </summary>
    private static void UpdateSaveData(ref string sData) {
        if (!string.IsNullOrEmpty(sData)) {
            System.Collections.ArrayList aSaveArray = ZMiniJSON.Decode(sData, ZMiniJSON.EJSONNumberDecoding.eDecodeAsDouble) as System.Collections.ArrayList;
            System.Collections.ArrayList aUpdateArray = new System.Collections.ArrayList();

            System.Collections.Hashtable oNewDict = new System.Collections.Hashtable();

            string sID = string.Empty;
            foreach (System.Collections.Hashtable oDict in aSaveArray) {
                // A new dictionary is filled for every record and added to the array, so every
                // entry in aUpdateArray is a separate dictionary object.
                oNewDict = new System.Collections.Hashtable();
                sID = string.Empty;
                // The deprecated key is tried only when "UniqueID" is absent.
                if (!oDict.TryExtractValue("UniqueID", out sID)) {
                    oDict.TryExtractValue(MESSAGE_ID_KEY_DEPRECATED, out sID);
                }

                oNewDict.Add("SystemVersion", oDict.ExtractValue<System.Collections.Hashtable, double>("SystemVersion", 0));
                // If "UniqueID" exists it wins; otherwise the ID found above is stored.
                oNewDict.Add("UniqueID", oDict.ExtractValue<System.Collections.Hashtable, string>("UniqueID", sID));
                oNewDict.Add(NUM_TIMES_SEEN_KEY, oDict.ExtractValue<System.Collections.Hashtable, int>(NUM_TIMES_SEEN_KEY, 0));
                oNewDict.Add(FIRST_TIME_SEEN_KEY, oDict.ExtractValue<System.Collections.Hashtable, string>(FIRST_TIME_SEEN_KEY, string.Empty));
                oNewDict.Add(LAST_TIME_SEEN_KEY, oDict.ExtractValue<System.Collections.Hashtable, string>(LAST_TIME_SEEN_KEY, string.Empty));
                oNewDict.Add(HAS_RECEIVED_GIFTS_KEY, oDict.ExtractValue<System.Collections.Hashtable, bool>(HAS_RECEIVED_GIFTS_KEY, false));

                aUpdateArray.Add(oNewDict);
            }

            // The string passed in is replaced with the normalised JSON.
            sData = ZMiniJSON.Encode(aUpdateArray);
        }
    }

    /// <summary>
    /// Combines the local and server save arrays into oUserData. With both present, records are
    /// merged by UniqueID; with one present, its normalised copy is used; with neither, nothing is
    /// added.
    /// </summary>
    public static void MergeDynamicMessageData(ZUserData oLocalData, ZUserData oServerData, Dictionary<string, object> oUserData) {
        string sLocalData = oLocalData.getString("DynamicMessageSaveData", string.Empty);
		string sServerData = oServerData.getString("DynamicMessageSaveData", string.Empty);
		
		// Presence is decided from the raw strings before normalisation.
		bool IsLocalDataPresent = !string.IsNullOrEmpty(sLocalData);
		bool IsServerDataPresent = !string.IsNullOrEmpty(sServerData);

        UpdateSaveData(ref sLocalData);
        UpdateSaveData(ref sServerData);
        
		if(IsLocalDataPresent && IsServerDataPresent) {
			System.Collections.ArrayList aLocalDynamicMessageSaveData = ZMiniJSON.Decode(sLocalData, ZMiniJSON.EJSONNumberDecoding.eDecodeAsDouble) as System.Collections.ArrayList;
			System.Collections.ArrayList aServerDynamicMessageSaveData = ZMiniJSON.Decode(sServerData, ZMiniJSON.EJSONNumberDecoding.eDecodeAsDouble) as System.Collections.ArrayList;
			
			System.Collections.ArrayList a_Merged_Array = new System.Collections.ArrayList();
			
			string sMerged = string.Empty;
			// Local records are iterated first. Records that exist only on the server are added
			// to the merged result afterwards.
			foreach(System.Collections.Hashtable currentItem in aLocalDynamicMessageSaveData) {
				bool bIsMerged = false;
				
				double dSystemVersion = 0;
				string sUniqueID = string.Empty;
				int iNumShow = 0;
				string sFirstSeen = DateTime.UtcNow.ToString();
				string sLastSeen = DateTime.UtcNow.ToString();
                bool hasReceivedGifts = false;
				
				// Only the first server record with the same UniqueID is merged.
				foreach (System.Collections.Hashtable oServerData2nd in aServerDynamicMessageSaveData) {
					// compare with server data
					if (string.Equals(currentItem.ExtractValue<System.Collections.Hashtable, string>("UniqueID", string.Empty), oServerData2nd.ExtractValue<System.Collections.Hashtable, string>("UniqueID", string.Empty))) {
						bIsMerged = true;
						dSystemVersion = currentItem.ExtractValue<System.Collections.Hashtable, double>("SystemVersion", 0);
						sUniqueID = currentItem.ExtractValue<System.Collections.Hashtable, string>("UniqueID", string.Empty);
						
						int iCountLocal = currentItem.ExtractValue<System.Collections.Hashtable, int>(NUM_TIMES_SEEN_KEY, 0);
						int iCountServer = oServerData2nd.ExtractValue<System.Collections.Hashtable, int>(NUM_TIMES_SEEN_KEY, 0);
						// Example: 3 local views and 5 server views merge to 5.
						iNumShow = (iCountLocal > iCountServer) ? iCountLocal : iCountServer;

                        // Normalised records always hold these keys, so an empty value fails to
                        // parse and leaves DateTime.MinValue, the same as a missing key.
                        DateTime firstTimeSeenLocal; DateTime.TryParse(currentItem.ExtractValue<System.Collections.Hashtable, string>(FIRST_TIME_SEEN_KEY, DateTime.MinValue.ToString()), out firstTimeSeenLocal);
						DateTime firstTimeSeenServer; DateTime.TryParse(oServerData2nd.ExtractValue<System.Collections.Hashtable, string>(FIRST_TIME_SEEN_KEY, DateTime.MinValue.ToString()), out firstTimeSeenServer);
						// The later first-seen time is kept. Example: local 10:00 and server 12:00
						// give 12:00, which starts the duration window later.
						DateTime firstSeen = (firstTimeSeenLocal > firstTimeSeenServer) ? firstTimeSeenLocal : firstTimeSeenServer;
						sFirstSeen = firstSeen.ToString();

						DateTime lastTimeSeenLocal; DateTime.TryParse(currentItem.ExtractValue<System.Collections.Hashtable, string>(LAST_TIME_SEEN_KEY, DateTime.MinValue.ToString()), out lastTimeSeenLocal);
						DateTime lastTimeSeenServer;  DateTime.TryParse(oServerData2nd.ExtractValue<System.Collections.Hashtable, string>(LAST_TIME_SEEN_KEY, DateTime.MinValue.ToString()), out lastTimeSeenServer);
						DateTime lastSeen = (lastTimeSeenLocal > lastTimeSeenServer) ? lastTimeSeenLocal : lastTimeSeenServer;
						sLastSeen = lastSeen.ToString();

                        bool reLocal = currentItem.ExtractValue<System.Collections.Hashtable, bool>(HAS_RECEIVED_GIFTS_KEY, false);
                        bool reServer = oServerData2nd.ExtractValue<System.Collections.Hashtable, bool>(HAS_RECEIVED_GIFTS_KEY, false);
                        // The gift flag is kept once either side has received the gifts.
                        if (reLocal || reServer) hasReceivedGifts = true;

                        break;
					}
				}
				
				// local only
				if (!bIsMerged) {
					// A record with no server match is copied unchanged.
					dSystemVersion = currentItem.ExtractValue<System.Collections.Hashtable, double>("SystemVersion", 0);
					sUniqueID = currentItem.ExtractValue<System.Collections.Hashtable, string>("UniqueID", string.Empty);
					iNumShow = currentItem.ExtractValue<System.Collections.Hashtable, int>(NUM_TIMES_SEEN_KEY, 0);
					sFirstSeen = currentItem.ExtractValue<System.Collections.Hashtable, string>(FIRST_TIME_SEEN_KEY, string.Empty);
					sLastSeen = currentItem.ExtractValue<System.Collections.Hashtable, string>(LAST_TIME_SEEN_KEY, string.Empty);
                    hasReceivedGifts = currentItem.ExtractValue<System.Collections.Hashtable, bool>(HAS_RECEIVED_GIFTS_KEY, false);
				}
				
				{
					System.Collections.Hashtable msg_data = new System.Collections.Hashtable {
                        {"SystemVersion", dSystemVersion},
                        {"UniqueID", sUniqueID},
                        {NUM_TIMES_SEEN_KEY, iNumShow},
                        {FIRST_TIME_SEEN_KEY, sFirstSeen},
                        {LAST_TIME_SEEN_KEY, sLastSeen},
                        {HAS_RECEIVED_GIFTS_KEY, hasReceivedGifts}
                    };

					a_Merged_Array.Add(msg_data);
				}
			}
			
			aServerDynamicMessageSaveData.AddEntriesMissingFrom(aLocalDynamicMessageSaveData, "UniqueID", a_Merged_Array);
			
			sMerged = ZMiniJSON.Encode(a_Merged_Array);
			// The merged array has all local records first, then server-only records.
			oUserData.Add("DynamicMessageSaveData", sMerged);
			
		} else if(IsLocalDataPresent) {
			// These strings were normalised by UpdateSaveData above.
			oUserData.Add("DynamicMessageSaveData", sLocalData);
		} else if(IsServerDataPresent) {
			oUserData.Add("DynamicMessageSaveData", sServerData);
		}
	}
	
	
	/// <summary>
	/// True when RequireDynamicPrefab is off. When it is on, true only if AssetBundles is non-null
	/// and every listed bundle is fetched; an empty array counts as fetched and a null array does
	/// not.
	/// </summary>
	private bool AreAssetBundlesFetched(DynamicMessage dm) {
		bool bRet = !dm.RequireDynamicPrefab;
		if(!bRet && dm.AssetBundles != null) {
			foreach(string sBundleName in dm.AssetBundles) {
				if(!ZAssetBundleSystem.IsFetched(sBundleName)) {
					return bRet;
				}
			}
	
			bRet = true;
		}
		
		return bRet;
	}
	
	/// <summary>
	/// Uses the message's own prefab when it loads. Otherwise it falls back to the map's default
	/// popup resource, and returns null when neither is available.
	/// </summary>
	private GameObject GetDynamicMessagePrefab(DynamicMessage dm) {
		GameObject prefabToUse = null;
		if(!string.IsNullOrEmpty(dm.PrefabName)) {
			prefabToUse = Prefabber.LoadGameObject(dm.PrefabName);
		}

		if(prefabToUse == null && Map.Get != null) {
            prefabToUse = Resources.Load(Map.Get.m_UI.m_DynamicMessagePopup) as GameObject;
		}
	
		return prefabToUse;
	}
	
	/// <summary>
	/// Builds the popup directly, records the showing and fills it in. It returns the instance so
	/// the coroutine can wait for it, or null when nothing was built.
	/// </summary>
	GameObject ShowDynamicMessagePopupInternal(DynamicMessage dm) {
		GameObject prefabToUse = GetDynamicMessagePrefab(dm);
		
		GameObject messagePopup = null;
		if(prefabToUse != null) {
			messagePopup = UIPrefabber.Build(prefabToUse) as GameObject;
			if(messagePopup != null) {
				UIDynamicMessagePopup popup = messagePopup.GetComponentInChildren<UIDynamicMessagePopup>();
                bool bShouldGiveRewards = false;
				// Must run before SetupData, which needs the reward decision. It also relies on
				// the save record that GetFirstRelevantMessage created.
				PreparePopupData(dm, ref bShouldGiveRewards);

				popup.SetupData(dm, bShouldGiveRewards);
			}
		}

		return messagePopup;
	}
	
	/// <summary>
	/// Shows dm through the map's popup queue. The view is recorded only when showPopup succeeds
	/// and a top popup is found, and only then does it return true.
	/// </summary>
	public bool ShowDynamicMessagePopupExternal(DynamicMessage dm) {
		GameObject prefabToUse = GetDynamicMessagePrefab(dm);

        bool bDidShow = false;
		// The shown popup is taken to be the current top popup from UIGlobal.
		if(prefabToUse != null && Map.Get.showPopup(prefabToUse, false)) {
			GameObject dialog = UIGlobal.instance.topPopup();
			if(dialog != null) {
				UIDynamicMessagePopup popup = dialog.GetComponentInChildren<UIDynamicMessagePopup>();
                bool shouldGiveRewards = false;
				PreparePopupData(dm, ref shouldGiveRewards);
				popup.SetupData(dm, shouldGiveRewards);
				bDidShow = true;
			}
		}

        return bDidShow;
	}
	
	/// <summary>
	/// With a map present, the map's current popup is destroyed and go is not used; without one, go
	/// itself is destroyed.
	/// </summary>
	public void HideDynamicMessagePopup(GameObject go) {
		if(Map.Get) {
			Map.Get.destroyPopup(true);
		} else {
			Destroy(go);
		}
	}
}
