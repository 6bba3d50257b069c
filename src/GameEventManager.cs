/*
 * Keeps the list of game events built from config entries under the GameEvent prefix, picks the
 * event that is currently available and the one to announce, and starts their asset bundle
 * downloads. Awake defers the first build until the config has loaded. Later config updates rerun
 * the build and manifest updates rerun the fetch, through listeners registered in OnEnable. A
 * static get points at the enabled instance, and other screens read availableEvent and activeEvent
 * from it. Round results from event levels are written into the active event's progress, and local
 * and server event save data are merged here.
 */
using System.Collections.Generic;
using System.Collections;
using UnityEngine;

public class GameEventManager : MonoBehaviour
{
	void Awake()
	{
		// Debug toggles; AnnouncementBundlesOnly is read in StartFetchAssetBundles to skip the
		// full bundle downloads.
		DebugMenu.AddBool("GameEvent/AnnouncementBundlesOnly", false, null, true, null, true);
		DebugMenu.AddBool("GameEvent/Always Unavailable", false, null, true, null, true);

		// Created here, before any listener or config callback can reach TryAddEvent, which
		// appends to it.
		events = new List<GameEvent>();

		// defer event updating until the game has been fully configured.
		GameConfig.ExecuteAfterLoad( OnExecuteAfterLoad );
	}


	void OnEnable()
	{
		// The static accessor is only set while this component is enabled; OnDisable sets it back
		// to null.
		get = this;


		m_EventBank = new ZEventBank(
			ZEventBank.Listener<ZAssetBundleManifestUpdateStart>(OnManifestUpdateStart),
			ZEventBank.Listener<ZAssetBundleManifestUpdateComplete>(OnManifestUpdateComplete),
			ZEventBank.Listener<GameConfigUpdatedEvent>(OnGameConfigUpdatedEvent),
			ZEventBank.Listener<PuzzleRoundOverEvent>(OnPuzzleRoundOverEvent)
		);
	}

	/// <summary>
	/// An event level's result goes into its event's progress: a pass records its stars and score,
	/// a loss costs a life and, when the event's progression says so, starts the event over.
	/// </summary>
	private void OnPuzzleRoundOverEvent(PuzzleRoundOverEvent e)
	{
		// Rounds without a puzzle, or without an event, level info or level progress in the
		// context, are ignored.
		PuzzleContext context = Game.Get != null ? Game.Get.puzzleContext : null;
		if (e.puzzle == null || context == null || context.activeEvent == null || context.activeCustomLevelInfo == null || context.customLevelProgress == null)
		{
			return;
		}
		GameEvent evt = context.activeEvent;
		PuzzleProgressEvent progress = e.puzzle.progressEvent;
		// The level index is zero-based, so the log shows index 2 as level 3.
		Debug.Log("GameEvent: " + evt.m_Data.m_Name + " level " + (context.activeCustomLevelInfo.levelIndex + 1) + (progress.goalAchieved ? " passed with " + Mathf.Max(1, progress.stars) + " stars, score " : " failed, score ") + progress.score);
		if (progress.goalAchieved)
		{
			// A pass always records at least one star: a pass reported with 0 stars is stored as
			// 1.
			context.customLevelProgress[context.activeCustomLevelInfo.levelIndex].Record(Mathf.Max(1, progress.stars), progress.score);
		}
		else
		{
			// A loss costs a life; with resetProgressOnLoss only the needsReset flag is set here,
			// and the level progress itself is left as it is.
			Game.Get.progressTracking.life.LostLife("FailEventLevel");
			if (evt.m_CustomProgression != null && evt.m_CustomProgression.resetProgressOnLoss)
			{
				evt.m_Progress.needsReset = true;
			}
		}
		// Progress is saved after both a pass and a loss.
		evt.SaveProgress();
	}

	private void OnManifestUpdateStart(ZAssetBundleManifestUpdateStart e)
	{
	}

	private void OnManifestUpdateComplete(ZAssetBundleManifestUpdateComplete e)
	{
		StartFetchAssetBundles();
	}

	private void StartFetchAssetBundles()
	{
		// Sorts events by descending priority, so priorities 1, 5, 3 become 5, 3, 1;
		// UpdateEventData runs this before ActivateEvent, so that scan also sees priority order.
		events.Sort((GameEvent e1, GameEvent e2) => { return e2.m_Data.m_Priority.CompareTo(e1.m_Data.m_Priority); });

		// first fetch all Announcement bundles.
		foreach (GameEvent evt in events)
		{
			// An event in its announcement window that is not yet playable, because it is outside
			// its date window or the user is below its minimum level, fetches only its priority
			// bundles.
			bool bIsAvailable = evt.IsInDateWindow() && evt.IsUserAtMinLevel();
			if (evt.IsInAnnouncementDateWindow() && !bIsAvailable)
			{
				evt.FetchPriorityAssetBundles();
			}
		}

		if (!DebugMenu.GetBool("GameEvent/AnnouncementBundlesOnly", false))
		{
			// fetch all active bundles.
			foreach (GameEvent evt in events)
			{
				// Full bundles are fetched for each event inside its date window, whatever the
				// user's level.
				if (evt.IsInDateWindow())
				{
					evt.FetchAssetBundles();
				}
			}
		}
	}

	public GameEvent ActivateEvent()
	{
		// Searches only while no event is cached; once availableEvent is set, later calls return
		// it without checking availability again. The announcement search below works the same way
		// with announceableEvent.
		if (get.availableEvent == null)
		{
			for (int i=0; i<get.events.Count; i++)
			{
				GameEvent evt = get.events[i];
				if (evt.IsAvailable(true))
				{
					get.availableEvent = evt;
					evt.ActivateEvent();
				}
			}
		}

		if (get.announceableEvent == null)
		{
			for (int i=0; i<get.events.Count; i++)
			{
				GameEvent evt = get.events[i];
				if (evt.IsAvailableForAnnouncements(true))
				{
					get.announceableEvent = evt;
					evt.AnnounceEvent();
				}
			}
		}

		return get.availableEvent;
	}

	void OnDisable()
	{
		// RemoveAll drops the listeners added in OnEnable, so a disabled manager receives no
		// manifest, config or round events.
		get = null;
		m_EventBank.RemoveAll();
	}

	private void OnExecuteAfterLoad()
	{
		UpdateEventData();
	}

	private void OnGameConfigUpdatedEvent(GameConfigUpdatedEvent e)
	{
		UpdateEventData();
	}

	/// <summary>
	/// Linear search by event name; returns null when no event matches.
	/// </summary>
	private GameEvent GetEventByName(string sName)
	{
		foreach (GameEvent evt in events)
		{
			if (evt.m_Data.m_Name == sName)
			{
				return evt;
			}
		}

		return null;
	}

	private void UpdateEventData()
	{
		foreach (KeyValuePair<string, string> kvp in GameConfig.GetPrefixSet("GameEvent"))
		{
			// Each config value under the prefix is expected to be a JSON object; values that
			// don't decode to a Hashtable are skipped.
			Hashtable eventInfoHashTable = ZMiniJSON.Decode(kvp.Value, ZMiniJSON.EJSONNumberDecoding.eDecodeAsDouble) as Hashtable;

			if (eventInfoHashTable != null)
			{
				TryAddEvent(eventInfoHashTable);
			}
		}

		StartFetchAssetBundles();
		ActivateEvent();
	}

	private void TryAddEvent(Hashtable oEventInfo)
	{
		string eventName = null;
		JSONHelper.TryGetString((Hashtable)oEventInfo["Data"], "Name", ref eventName);

		// Events are keyed by name: an entry whose name is already in the list is ignored, so a
		// config update does not parse an existing event again.
		GameEvent gameEvent = GetEventByName(eventName);
		if (gameEvent == null)
		{
			gameEvent = new GameEvent();
			events.Add(gameEvent);
			gameEvent.Parse(oEventInfo);
		}
	}
	
	/// <summary>
	/// Writes the merged GameEventProgress and GameEventSaveData values into oUserData.
	/// Dictionary.Add throws on an existing key, so oUserData must not already hold either key.
	/// </summary>
	public void MergeGameEventSaveData(ZUserData oLocalData, ZUserData oServerData, Dictionary<string, object> oUserData)
	{
		if(oLocalData.hasKey("GameEventProgress") || oServerData.hasKey("GameEventProgress"))
		{
			string eventProgressJSON = oLocalData.getString("GameEventProgress", string.Empty);
			Hashtable oEventProgressLocal = ZMiniJSON.Decode(eventProgressJSON, ZMiniJSON.EJSONNumberDecoding.eDecodeAsDouble) as Hashtable;
			GameEventProgress gameEventProgressLocal = new GameEventProgress();
			if(oEventProgressLocal != null)
			{
				gameEventProgressLocal.FromJSON(oEventProgressLocal);
			}


			string eventProgressServerJSON = oServerData.getString("GameEventProgress", string.Empty);
			Hashtable oEventProgressServer = ZMiniJSON.Decode(eventProgressServerJSON, ZMiniJSON.EJSONNumberDecoding.eDecodeAsDouble) as Hashtable;
			GameEventProgress gameEventProgressServer = new GameEventProgress();
			if(oEventProgressServer != null)
			{
				gameEventProgressServer.FromJSON(oEventProgressServer);
			}

			// Streak progress is never merged: if either side is a Streak, the local progress is
			// written back as it is, so the local side wins.
			if(gameEventProgressLocal.eventType != GameEventData.EventType.Streak && gameEventProgressServer.eventType != GameEventData.EventType.Streak)
			{
				gameEventProgressLocal.Merge(gameEventProgressServer);
			}

			Hashtable oOutputSaveData = new Hashtable();			
			gameEventProgressLocal.ToJSON(oOutputSaveData);
			string outputString = ZMiniJSON.Encode(oOutputSaveData, false);
			oUserData.Add("GameEventProgress", outputString);
		}

        string eventLocalString = oLocalData.getString("GameEventSaveData", string.Empty);
		string eventServerString = oServerData.getString("GameEventSaveData", string.Empty);

		bool bHasLocalString = !string.IsNullOrEmpty(eventLocalString);
		bool bHasServerString = !string.IsNullOrEmpty(eventServerString);
		// The entry-by-entry merge runs only when both sides have save data; otherwise the
		// non-empty side is copied as it is, and with neither the key is not written.
		if (bHasLocalString && bHasServerString)
		{
			ArrayList eventLocalArray = ZMiniJSON.Decode(eventLocalString, ZMiniJSON.EJSONNumberDecoding.eDecodeAsDouble) as ArrayList;
			ArrayList eventServerArray = ZMiniJSON.Decode(eventServerString, ZMiniJSON.EJSONNumberDecoding.eDecodeAsDouble) as ArrayList;
			ArrayList outputArray = new ArrayList();
			string outputString = string.Empty;
			Hashtable outputHashtable = new Hashtable();

			// Local entries are walked first. A server entry whose eventID has no local match is
			// appended afterwards. Entries without an eventID match each other on the empty
			// string.
			foreach(Hashtable hashLocal in eventLocalArray)
			{
				bool merged = false;

				foreach(Hashtable hashServer in eventServerArray)
				{
					if(string.Equals(
	               		hashLocal.ExtractValue<Hashtable, string>("eventID", string.Empty), 
	               		hashServer.ExtractValue<Hashtable, string>("eventID", string.Empty)))
				   {
						merged = true;

						GameEventProgress gameEventProgress = new GameEventProgress();
						gameEventProgress.FromJSON(hashLocal);
						GameEventProgress gameEventProgressServer = new GameEventProgress();
						gameEventProgressServer.FromJSON(hashServer);

						// Same Streak rule as above. Example: local [A, B] and server [B, C] give
						// A from local, B merged, then C from the server.
						if(gameEventProgress.eventType != GameEventData.EventType.Streak && gameEventProgressServer.eventType != GameEventData.EventType.Streak)
						{
							gameEventProgress.Merge(gameEventProgressServer);
						}

						outputHashtable = new Hashtable();
						gameEventProgress.ToJSON(outputHashtable);

						break;//found our value merge -> break out
					}
				}
				if(merged == false)
				{
					//didn't find in second array -> add first array value
					outputHashtable = hashLocal;
				}
				outputArray.Add(outputHashtable);
			}
			
			eventServerArray.AddEntriesMissingFrom(eventLocalArray, "eventID", outputArray);

			outputString = ZMiniJSON.Encode(outputArray, false);

			oUserData.Add("GameEventSaveData", outputString);
		}	
		else if (bHasLocalString)
		{
			oUserData.Add("GameEventSaveData", eventLocalString);
		}
		else if (bHasServerString)
		{
			oUserData.Add("GameEventSaveData", eventServerString);
		}
	}

	public GameEvent activeEvent
	{
		get
		{
			// An available event flagged m_AlwaysActiveWhenAvailable overrides any manual choice.
			// The setter only writes the manual field, so setting null does not clear such an
			// event.
			if (availableEvent != null && availableEvent.m_Data.m_AlwaysActiveWhenAvailable)
			{
				return availableEvent;
			}
			else
			{
				return m_pManuallyActivatedEvent;
			}
		}
		set { m_pManuallyActivatedEvent = value; }
	}

	public static GameEventManager get { get; private set; }
	public GameEvent availableEvent;
	public GameEvent announceableEvent;

	public List<GameEvent> events { get; private set; }

	private GameEvent m_pManuallyActivatedEvent;

	ZEventBank m_EventBank;
}
