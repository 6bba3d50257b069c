/*
 * Runs the event map screen for the manager's active event. Start builds the screen's UI from
 * prefabs, fills a PuzzleContext with the event's progression, progress and life type, hands it to
 * Game and sets up the level map with it. Update polls the level map each frame for failures and
 * reward animations, surfaces the info, premium and finalize popups when the event asks for them,
 * and leaves the screen when the event is over or complete. Button clicks arrive as UI messages
 * and go through ProcessMessage, the command switch. Syncs take a snapshot of completed levels and
 * reload the screen when that count changes.
 */
using System.Collections.Generic;
using System.Collections;
using System;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using UnityEngine.Events;

public class GameEventMap : MonoBehaviour
{

	void Start()
	{
		// activeEvent must already be set when Start runs; it is dereferenced below without a null
		// check.
		GameEvent activeEvent = GameEventManager.get.activeEvent;
		// BuildUI has to run before Setup: it fills the out-of-lives, pregame and treasure popup
		// references passed to the level map.
		BuildUI();

		// The static endSync and SyncEvent reach this instance through Get.
		Get = this;
		DebugMenu.AddAction("GameEventMap/Reload Map", (i)=>{ ZEventSystem.Raise(new GameRequestStateEvent(Game.eStates.gameevent,Game.eStates.map)); });
		DebugMenu.AddAction("GameEventMap/Sync",SyncEvent);

		m_PuzzleContext = new PuzzleContext();
		m_PuzzleContext.customProgression = activeEvent.m_CustomProgression;
		m_PuzzleContext.activeEvent = activeEvent;
		m_PuzzleContext.restaurantOverride = activeEvent.m_CustomProgression.defaultBackground;
		m_PuzzleContext.shareBackgroundOverride = activeEvent.m_CustomProgression.shareBackground;
		m_PuzzleContext.customLevelProgress = activeEvent.m_Progress.levels;
		m_PuzzleContext.modeName = "Event";
		m_PuzzleContext.modeInstanceName = activeEvent.m_Data.m_Name;
		m_PuzzleContext.lifeType = activeEvent.m_Data.m_LifeType;
		// Game holds this context for rounds played from the map; GameEventManager reads it back
		// when a round ends to record the result.
		Game.Get.puzzleContext = m_PuzzleContext;

		m_LevelMap.Setup(
						m_PuzzleContext, 
						activeEvent.m_CustomProgression, 
						activeEvent.m_CustomRewards, 
						activeEvent.m_Progress, 
						activeEvent.m_Progress.rewards, 
						m_uiOutOfLivesPopupPath, 
						m_uiPregameScreenPath, 
						m_uiTreasurePopupPrefab
						);
	}

	void OnDestroy()
	{
		Get = null;
	}

	void OnEnable()
	{
		m_EventBank = new ZEventBank(
			ZEventBank.Listener<UIMessageEvent>(OnUIMessageEvent),
			ZEventBank.Listener<CParseOperationEvent>(OnParseOperationEvent),
			ZEventBank.Listener<ShowCoinStoreEvent>(OnShowCoinStoreEvent),
			ZEventBank.Listener<GameStateEndingEvent>(OnGameStateEndingEvent)
		);
	}

	void OnDisable()
	{
		if (m_ui != null)
		{
			ZDestroy.Destroy(m_ui);
		}

		m_EventBank.RemoveAll();
	}

	void OnParseOperationEvent(CParseOperationEvent e)
	{
		if (e.Operation == CParseWrapper.EOperation.Login && e.Result)
		{
			ZEventSystem.Raise(new GameRequestStateEvent(Game.eStates.gameevent, Game.eStates.map));
		}
		else if (e.Operation == CParseWrapper.EOperation.SaveData)
		{
			if(GameEventManager.get.activeEvent != null && GameEventManager.get.activeEvent.m_Progress != null)
			{
				int nLevelsComplete = 0;

				foreach(LevelProgress oProgress	in GameEventManager.get.activeEvent.m_Progress.levels)
				{
					if(oProgress.stars > 0)
						nLevelsComplete++;
				}

				// Compares against the snapshot taken in startSync. A snapshot of 0 never triggers
				// a reload here; with a snapshot of 4 and 5 levels now starred, the map reloads.
				if(nLevelsComplete != m_nLevelsComplete && m_nLevelsComplete != 0)
				{
					ZEventSystem.Raise(new GameRequestStateEvent(Game.eStates.gameevent, Game.eStates.map));
				}
			}
		}
	}
		
	void OnApplicationPause(bool pause)
	{
		if(!pause)
		{
			zCurrentUser.instance.resetNotificationsEnabled();
			
			// m_LastSync starts at DateTime's default value, so the first resume always exceeds
			// the threshold and syncs.
			double minutesSinceSync = (System.DateTime.UtcNow - m_LastSync).TotalMinutes;

			// The threshold comes from MapAppResumeSyncFrequency, 3 minutes by default; 5 minutes
			// since the last sync would start one.
			if(minutesSinceSync > Config.getValue<int>("MapAppResumeSyncFrequency", 3))
			{
				startSync(true,true);
			}
		}
	}

	void startSync(bool bSync, bool bSyncGameData, bool apprequestsonly = false)
	{
		// m_Syncing blocks overlapping syncs; a request made while one runs only sets
		// HeadRebuildRequested.
		if(bSync && m_Syncing == false)
		{
			m_Syncing = true;

			m_LastSync = System.DateTime.UtcNow;

			// Snapshot of levels with at least one star, compared later in endSync and
			// OnParseOperationEvent.
			m_nLevelsComplete = 0;

			foreach(LevelProgress oProgress	in GameEventManager.get.activeEvent.m_Progress.levels)
			{
				if(oProgress.stars > 0)
					m_nLevelsComplete++;
			}

			StartCoroutine(Sync.SyncCoroutine(endSync, apprequestsonly, bSyncGameData));
		}
		else
		{
			Game.Get.HeadRebuildRequested = true;
		}
	}

	/// <summary>
	/// Static callback passed to the sync coroutine; it reaches the map through Get and does
	/// nothing once the map has been destroyed.
	/// </summary>
	static void endSync(bool bSuccess)
	{
		if (Get == null)
		{
			return;
		}

		Get.m_Syncing = false;

		// On failure only the syncing flag is cleared.
		if(bSuccess)
		{
			int nLevelsComplete = 0;

			if(GameEventManager.get.activeEvent != null && GameEventManager.get.activeEvent.m_Progress != null)
			{
				foreach(LevelProgress oProgress	in GameEventManager.get.activeEvent.m_Progress.levels)
				{
					if(oProgress.stars > 0)
						nLevelsComplete++;
				}

				// A changed starred-level count reloads the event map; with no active event or
				// progress, the main map is requested instead.
				if(nLevelsComplete != Get.m_nLevelsComplete)
				{
					ZEventSystem.Raise(new GameRequestStateEvent(Game.eStates.gameevent, Game.eStates.map));
				}
			}
			else
			{
				ZEventSystem.Raise(new GameRequestStateEvent(Game.eStates.map, Game.eStates.map));
			}
		}
	}

	private void OnGameStateEndingEvent(GameStateEndingEvent e)
	{
		UIGlobal.instance.destroyModalsAndPopups(false);
	}

	/// <summary>
	/// The unused int matches the debug menu action signature.
	/// </summary>
	static void SyncEvent(int dummy){
		Get.startSync(true,true,false);
	}
	
	void Update()
	{
		// Failures and the event-over check run every frame, even with no active event, before the
		// early return below.
		UpdateFailures();
		UpdateEventOver();

		if (GameEventManager.get.activeEvent == null)
		{
			return;
		}

		// if animating, don't do anything.
		if (UpdateRewards())
		{
			return;
		}		
		// Inactive included: the UI is hidden while a popup shows (m_HideUIForPopups).
		UIPopupAnimator oAnimator = m_ui.GetComponentInChildren<UIPopupAnimator>(true);
		if(oAnimator.IsAnimating())
		{
			return;
		}
		
		GameEvent evt = GameEventManager.get.activeEvent;
		// The premium check reads ShowingPopup again, so the premium popup is only requested when
		// no popup is showing after the info check.
		if (!m_LevelMap.ShowingPopup())
		{
			// can surface the info popup once it is ready
			if (evt != null && evt.ShouldSurfaceInfoPopup())
			{
				ProcessMessage("info");
			}
		}
		
		if ( !m_LevelMap.ShowingPopup() )
		{
			
			// can surface the premium popup once it is ready
			if ( evt != null && 
			    evt.ShouldSurfacePremiumPopup() )
			{
				ProcessMessage("premium purchase popup");
			}
		}
		
		
		if ( !m_bAnimatorsStarted )
		{
			if( !m_LevelMap.ShowingPopup() )
			{
				// Random-start animators are enabled once, on the first frame with no popup
				// showing; the flag keeps this from repeating.
				m_bAnimatorsStarted = true;
				FxAnimationRandStart [] kStarters = GetComponentsInChildren<FxAnimationRandStart>(true);
				foreach( FxAnimationRandStart oStarter in kStarters)
				{
					oStarter.enabled = true;
				}
			}
		}

		// m_QueueExit is set by SaveProgress when the event completes. The finalize popup comes
		// first; once the event no longer asks for it, the next frame without a popup runs cancel,
		// which leaves the map.
		if (m_QueueExit && !m_LevelMap.ShowingPopup())
		{
			if (evt != null && evt.ShouldSurfaceFinalizePopup())
			{
				ProcessMessage("finalize_popup");
				return;
			}
			else if (m_QueueExit)
			{
				ProcessMessage("cancel");
			}
			else
			{
				UpdateEventOver();
			}
		}

		// if showing popup, fade UI.
		if (m_HideUIForPopups)
		{
			// The UI is switched off while a level map popup shows and back on once it closes.
			if (m_ui.activeSelf && m_LevelMap.ShowingPopup())
			{
				m_ui.SetActive(false);
			}

			if (!m_ui.activeSelf && !m_LevelMap.ShowingPopup())
			{
				m_ui.SetActive(true);
			}
		}
	}

	void BuildUI()
	{
		// A prefab name, when set, takes precedence over the asset bundle definition; the treasure
		// and powerup popups follow the same rule.
		GameObject uiPrefab = !string.IsNullOrEmpty(m_uiPrefabName) ? Prefabber.LoadGameObject(m_uiPrefabName) : Prefabber.LoadGameObject(m_uiPrefab);

		// If no prefab loads, m_ui stays null, and the component lookups at the end of this method
		// use it.
		if (uiPrefab)
		{
			m_ui = UIPrefabber.Build(uiPrefab);
		}

		UICustomMap uicm = GetComponent<UICustomMap>();
		if(uicm != null)
		{
			uicm.Setup(m_LevelMap);
			m_uiOutOfLivesPopupPath = uicm.m_UI.m_OutOfLives;
			m_uiPregameScreenPath = uicm.m_UI.m_PregameScreen;
		}

		m_uiTreasurePopupPrefab = !string.IsNullOrEmpty(m_uiTreasurePopupPath) ? Prefabber.LoadGameObject(m_uiTreasurePopupPath) : Prefabber.LoadGameObject(m_uiTreasurePopup);

		// With neither a path nor both bundle fields set, the info popup prefab stays null.
		if (!string.IsNullOrEmpty(m_uiInfoPopupPath))
		{
			m_uiInfoPopupPrefab = Prefabber.LoadGameObject(m_uiInfoPopupPath);
		}
		else if (!string.IsNullOrEmpty(m_uiInfoPopup.m_AssetBundle) && !string.IsNullOrEmpty(m_uiInfoPopup.m_AssetBundleObject))
		{
			m_uiInfoPopupPrefab = Prefabber.LoadGameObject(m_uiInfoPopup);
		}

		// backwards compatibility
		if ( (!string.IsNullOrEmpty(m_uiPowerupPurchasePopupPath)) ||
		    	(m_uiPowerupPurchasePopup != null && !string.IsNullOrEmpty(m_uiPowerupPurchasePopup.m_AssetBundle)) )
		{
			m_uiPowerupPurchasePopupPrefab = !string.IsNullOrEmpty(m_uiPowerupPurchasePopupPath) ? Prefabber.LoadGameObject(m_uiPowerupPurchasePopupPath) : Prefabber.LoadGameObject(m_uiPowerupPurchasePopup);
		}

		// Either button may be absent; ProcessMessage treats a null button as ready.
		m_BankButton = m_ui.GetComponentInChildren<UIBankButton>();
		
		m_InfoButton = m_ui.GetComponentInChildren<UIGameStreakInfoButton>();
	}

	void OnShowCoinStoreEvent(ShowCoinStoreEvent e)
	{
		if (m_BankButton != null)
		{
			m_BankButton.CancelHideForPopup = true;
		}

		// The hide request goes out now; crWaitForBankClose raises the matching show request once
		// the coin store closes.
		ZEventSystem.Raise( new RequestHideForPopupCreate());
		StartCoroutine( crWaitForBankClose() );
	}
	IEnumerator crWaitForBankClose()
	{
		// The SyncEvent/NavigationResult sequence takes several frames to call CloseCurrentMenu
		// on UIGlobal after the user clicks on the back button.
		yield return null;		
		
		while (UIGlobal.instance.IsCoinStoreShowing)
		{
			yield return null;
		}
		
		ZEventSystem.Raise( new RequestShowForPopupDestroy());
	}

	void OnUIMessageEvent(UIMessageEvent e)
	{
		// The button's click command selects the case; its location string becomes sData, which
		// the premium purchase case uses as the product ID.
		ProcessMessage(e.buttonZ.m_ClickCommand, e.buttonZ.m_ButtonLocation);
	}

	void ProcessMessage(string m, string sData = "")
	{
		switch (m)
		{
			case ("showchefshop"):

				ZEventSystem.Raise(new RequestRemoveCoinStoreEvent());
				ZEventSystem.Raise(new GameRequestStateEvent(Game.eStates.chefshop, Game.eStates.map));

				break;

			case ("finalize_popup"):

				GameObject oFinalPopup = Prefabber.LoadGameObject(GameEventManager.get.activeEvent.m_Data.m_FinalizePopup);
				if ( oFinalPopup != null)
				{
					// Tracked under activeEvent's name, the same event the popup comes from.
					Analytics.TrackCount("game_event", 1, "finalize_popup", GameEventManager.get.activeEvent.m_Data.m_Name);

					GameEventManager.get.activeEvent.FinalizePopupSurfaced();

					m_LevelMap.ShowPopup(oFinalPopup);
				}

				break;

			case ("info"):

				if ( !m_LevelMap.ShowingPopup() )
				{
					// Returning here skips InfoPopupSurfaced, so Update's check can request the
					// popup again on a later frame.
					if ( m_InfoButton != null && !m_InfoButton.IsReady )
					{
						return;
					}

					m_LevelMap.ShowPopup(m_uiInfoPopupPrefab);

					GameEvent evt = GameEventManager.get.activeEvent;
					evt.InfoPopupSurfaced();
				}

				break;

			case ("collect_reward"):

				// Collecting a reward closes the open popup, or leaves the map if none is open.
				ProcessMessage("cancel");

				break;

			case ("backbutton"):
			case ("cancel"):

				// With a popup open, cancel or back only closes it; otherwise the active event is
				// cleared and the main map is requested.
				if (m_LevelMap.ShowingPopup())
				{
					m_LevelMap.HidePopup();
				}
				else
				{
					GameEventManager.get.activeEvent = null;

					ZEventSystem.Raise(new GameRequestStateEvent(Game.eStates.map, Game.eStates.map));
				}

				break;

			case("premium purchase"):

				// The purchase only starts from an open popup, which is hidden first.
				if ( m_LevelMap.ShowingPopup() )
				{
					m_LevelMap.HidePopup();
					StartCoroutine( PurchasePremiumItemCR(sData) );
				}
				break;

			case("premium purchase popup"):

				if (!m_LevelMap.ShowingPopup())
				{
					if ( m_BankButton != null )
					{
						if ( !m_BankButton.IsReady )
						{
							return;
						}

						m_BankButton.CancelHideForPopup = true;
					}

					m_LevelMap.ShowPopup(m_uiPowerupPurchasePopupPrefab);

					GameEvent evt = GameEventManager.get.activeEvent;
					evt.PremiumPopupSurfaced();
				}

				break;

			case("heartsclicked"):

				// Only marks the bank button; this command opens nothing here.
				if ( m_BankButton != null )
				{
					if (!m_BankButton.IsReady)
					{
						return;
					}

					m_BankButton.CancelHideForPopup = true;
				}


				break;
		}
	}

	IEnumerator PurchasePremiumItemCR( string sID )
	{
		CPurchaseResult oPurchaseResult = new CPurchaseResult();
		yield return StartCoroutine( CoinPurchaseProducts.instance.tryPurchaseProductCR(sID, oPurchaseResult) );

		// A failed purchase changes nothing; on success the product ID is added to the event's
		// purchased content and saved before the event is raised.
		bool bSuccess = (oPurchaseResult.m_oPurchaseResult == CPurchaseResult.EResult.Success);
		
		if ( bSuccess )
		{
			GameEvent evt = GameEventManager.get.activeEvent;
			evt.m_Progress.purchasedContent.Add(sID);
			evt.SaveProgress();

			ZEventSystem.Raise( new GameEventPremiumPurchasedEvent() );
		}
		
	}
	
	void UpdateEventOver()
	{
		GameEvent evt = GameEventManager.get.activeEvent;

		// Leaves when there is no event, or when the event is over and none of its rewards are
		// unlocked.
		if (evt == null || (evt.IsOver() && !evt.AreAnyRewardsUnlocked()) )
		{
			GameEventManager.get.activeEvent = null;

			// The request is only raised when no other state is queued, which keeps this per-frame
			// check from stacking requests.
			if (Game.Get.queuedState == Game.eStates.none)
			{
				ZEventSystem.Raise(new GameRequestStateEvent(Game.eStates.map, Game.eStates.map));
			}
		}
	}

	void UpdateFailures()
	{
		m_LevelMap.TryFailGame(SaveProgress);
	}

	bool UpdateRewards()
	{
		// True while the level map is opening rewards, which makes Update skip the rest of the
		// frame.
		return m_LevelMap.TryOpenRewards(SaveProgress);
	}

	void SaveProgress()
	{
		GameEvent evt = GameEventManager.get.activeEvent;

		if (evt != null)
		{
			// A completed event counts as both completed and played, and m_QueueExit makes Update
			// close the map on a later frame.
			if (evt.IsComplete())
			{
				Analytics.TrackCount("game_event", 1, "completed", evt.m_Data.m_Name);

				evt.m_Progress.completedCount++;
				evt.m_Progress.playedCount++;
				m_QueueExit = true;
			}

			evt.SaveProgress();
		}
	}

	/// <summary>
	/// Set in Start and cleared in OnDestroy.
	/// </summary>
	private static GameEventMap Get { get; set; }

	[Header("UI")]
	public bool m_HideUIForPopups = true;
	public CustomLevelMap m_LevelMap;
	public ZAssetBundleObjectDefinition m_uiPrefab;
	public string m_uiPrefabName;
	private GameObject m_ui;
	private string m_uiOutOfLivesPopupPath;
	private string m_uiPregameScreenPath;
	public ZAssetBundleObjectDefinition m_uiTreasurePopup;
	public string m_uiTreasurePopupPath;
	private GameObject m_uiTreasurePopupPrefab;
	public ZAssetBundleObjectDefinition m_uiPowerupPurchasePopup;
	public string m_uiPowerupPurchasePopupPath;
	private GameObject m_uiPowerupPurchasePopupPrefab;
	public ZAssetBundleObjectDefinition m_uiInfoPopup;
	public string m_uiInfoPopupPath;
	private GameObject m_uiInfoPopupPrefab;
	PuzzleContext m_PuzzleContext;
	bool m_QueueExit;
	UIBankButton m_BankButton;
	UIGameStreakInfoButton m_InfoButton;
	ZEventBank m_EventBank;
	private DateTime m_LastSync;
	private bool m_Syncing; 

	/// <summary>
	/// Starred-level count taken when a sync starts.
	/// </summary>
	private int m_nLevelsComplete;
	private bool m_bAnimatorsStarted;
}
