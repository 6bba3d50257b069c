/*
 * Drives playing a friend's shared puzzle and the app requests around it. A launch event, or
 * SetupLaunch followed by Play, loads the requested level into one reused PuzzleContext with reset
 * progress, hands it to Game, and records which friend sent it. On a win, SendSuccess raises the
 * stored help count and sends a completion request back. Replies that fail while offline are
 * stored as JSON strings that SendQueuedHelpCompletions replays later. Static builders create the
 * help, completion and offer requests, and each callback sends push notifications only when at
 * least one request went out. AllowHelp and GetHelpUnlockTime gate the help feature from config
 * and saved data.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using Mailbox;

public class PuzzleSharingManager : MonoBehaviour
{
	public PuzzleSharingConfig m_config;
	public LifelineTitle[] m_Titles;

	/// <summary>
	/// Reused for every launch: SetupLaunch overwrites its fields, and Game.puzzleContext points at
	/// this same object.
	/// </summary>
	private PuzzleContext			 m_puzzleContext;
	/// <summary>
	/// Holds the single entry created in Awake, which SetupLaunch indexes as [0], so Awake must run
	/// before any launch.
	/// </summary>
	private List< LevelProgress >	 m_levelProgress;
	/// <summary>
	/// The request being answered; while it is non-null CanLaunch is true, and SendSuccess deletes
	/// it after replying.
	/// </summary>
	private AppRequest				    m_appRequest;
	public  CustomReward			     m_reward;
	/// <summary>
	/// One-based level number taken from the request; SendSuccess sends nothing when it is below 1.
	/// </summary>
	private int						        m_currLevel;
	private zUser					        m_sharedByUser;
	private ZEventBank				        m_EventBank;
	
	/// <summary>
	/// Set in OnEnable and cleared in OnDisable, so it is null while the component is disabled.
	/// </summary>
	public static PuzzleSharingManager get{
		get;
		private set;
	}

	public int currentLevel{
		get{
			return m_currLevel;
		}
	}

	public zUser currentFriend{
		get{
			return m_sharedByUser;
		}
	}

	void Awake()
	{
		m_puzzleContext = new PuzzleContext();
		m_levelProgress = new List< LevelProgress >();
		m_levelProgress.Add( new LevelProgress() );

	}

	void OnEnable()
	{
		get = this;
		// The bank keeps the launch listener so that OnDisable can remove it with RemoveAll.
		m_EventBank = new ZEventBank(ZEventBank.Listener<PuzzleSharingLaunchPuzzleEvent>(OnPuzzleSharingLaunchPuzzleEvent));
	}

	void OnDisable()
	{
		get = null;
		m_EventBank.RemoveAll();
	}

	// A friend's help request accepted: that friend's level is played.
	void OnPuzzleSharingLaunchPuzzleEvent(PuzzleSharingLaunchPuzzleEvent e)
	{
		SetupLaunch(e.appRequest);
		Play();
	}

	public int GetFriendsHelpedCount()
	{
		// Defaults to 0; SendSuccess increments this same key after each win.
		return zCurrentUser.instance.getInt("PuzzleSharingHelpCount", 0, UserDataStore.LocalAndServer);
	}

    public CustomReward GetRewards()
    {
        return m_reward;
    }
	
	public void SetupLaunch(AppRequest appRequest)
	{
		m_appRequest = appRequest;
		// The request's quantity is used as the level number and its sender as the friend.
		SetupLaunch(m_appRequest.m_Quantity, m_appRequest.m_From);		
	}
	
	public void ClearLaunch()
	{
		m_appRequest = null;
	}
	
	public bool CanLaunch()
	{
		return (m_appRequest != null );
	}

    public void Play()
    {
        Game.Get.RequestPuzzleState(m_puzzleContext);
    }

	public void SetupLaunch( int nLevel, zUser sharedByUser )
	{
		m_sharedByUser = sharedByUser;
		m_currLevel = nLevel;		
		CustomLevelInfo levelInfo			= new CustomLevelInfo();
		// Level numbers are one-based, while the path lookup and BuildLevelInfo take zero-based
		// indices, e.g. level 5 loads index 4.
		levelInfo.levelPath					= Game.Get.puzzleLevelGame.CalcPuzzleLevelPath(nLevel-1);
		levelInfo.levelIndex				= 0;
		PuzzleLevel level					= CustomLevelProgression.LoadPuzzle( levelInfo.levelPath );
		BuildLevelInfo( (nLevel-1), level, levelInfo );
		m_puzzleContext.activeCustomLevelInfo = levelInfo; 
		m_puzzleContext.puzzleSharing		= true;		
		// Zeroing the single progress entry stops an earlier shared play's score and stars from
		// carrying over.
		m_levelProgress[0].highScore		= 0;
		m_levelProgress[0].stars			= 0;
		m_puzzleContext.customLevelProgress = m_levelProgress;

		m_puzzleContext.postGameSuccessOverride = m_config.postGameSuccessPrefab;

		m_puzzleContext.modeName = "PuzzleSharing";
		// Game now holds this context, and AllowHelp returns false while Game.puzzleContext is
		// non-null.
		Game.Get.puzzleContext = m_puzzleContext;

		Analytics.TrackMessageClick( "request", "BeatPuzzle", "requested", null, nLevel.ToString(), null, dravalinUtils.getZid( sharedByUser, false ) );
	}
	
	/// <summary>
	/// Copies the loaded level's collectible type, text, objective, hint flag, star thresholds and
	/// customer count into levelInfo; starScores becomes a new list, so edits to it leave the
	/// level's own array untouched.
	/// </summary>
	private static void BuildLevelInfo( int nLevelIndex, PuzzleLevel level, CustomLevelInfo levelInfo )
	{
		levelInfo.type						= level.m_CollectibleInfo.m_Type;
		levelInfo.displayName				= level.m_DisplayName;	
		levelInfo.objective					= level.m_Objective;
		levelInfo.forcehint					= level.m_ForceHint;
		levelInfo.starScores				= new List< int >( level.m_StarScores ); 
		levelInfo.customerCount 			= level.m_CollectibleInfo.combinedCustomers;		
	}

    public void RoundOver(PuzzleRoundOverEvent e, CustomLevelInfo levelInfo)
    {
		// Only a failed round costs a life; the analytics call runs either way.
		if ( !e.puzzle.progressEvent.goalAchieved )
		{
			Game.Get.progressTracking.life.LostLife("FailSharedPuzzle");
		}
		SendLevelEndAnalytics(e, levelInfo);
    }

	public void SendSuccess( Puzzle puzzle, CustomLevelInfo levelInfo )
	{
		// Nothing is counted or sent unless the goal was met, a level of 1 or more was set up and
		// a sender is known.
		if( puzzle.progressEvent.goalAchieved && m_currLevel >= 1 && m_sharedByUser != null)
		{
			CustomAppRequest appRequest = BuildPuzzleHelpCompleted( m_currLevel );
			Analytics.TrackMessage( new zUser[] { m_sharedByUser }, "request", "sent", "BeatPuzzle", "sent"); 

			// Read, increment and write of the count that GetFriendsHelpedCount reads, e.g. 2
			// becomes 3; the save at the end writes it to both stores.
			int count = zCurrentUser.instance.getInt("PuzzleSharingHelpCount", 0, UserDataStore.LocalAndServer );
			count ++;
			zCurrentUser.instance.setInt( "PuzzleSharingHelpCount", count, UserDataStore.LocalAndServer );
			ZEventSystem.Raise( new PuzzleSharingHelpedFriendEvent() );

			if( m_sharedByUser != null )
			{
				List<zUser> 		requestUsers = new List< zUser >();
				requestUsers.Add( m_sharedByUser );

				// Config chooses the transport and defaults to the messages path; both use a
				// callback that queues the reply if it failed while offline.
				bool sendThroughMessages = Config.getValue("PuzzleSharingSuccessThroughMessages", true);
				if (sendThroughMessages)
				{
					// The lambda reads m_currLevel and m_sharedByUser when the callback fires, so
					// a new SetupLaunch before then changes the level and user that get queued.
					appRequest.SendRequestThroughMessages(requestUsers, (bool bSucceeded, int nInvited, string sResponse) => { sendCompletionAppRequestCallback(m_currLevel, m_sharedByUser, bSucceeded, nInvited, sResponse); } );
				}
				else
				{
					appRequest.SendRequest(requestUsers, (bool bSucceeded, int nInvited, string sResponse) => { sendCompletionAppRequestCallback(m_currLevel, m_sharedByUser, bSucceeded, nInvited, sResponse); } );
				}

				// Deletes the answered request after replying; it is null when SetupLaunch was
				// called directly with a level and user, and then nothing is removed.
				if(m_appRequest != null)
				{
					List<AppRequest> deleteRequests = new List< AppRequest >(1);
					deleteRequests.Add( m_appRequest );
					zFriendFlixUser.removeAppRequests(deleteRequests);
				}
            }	
			zCurrentUser.instance.save(UserDataStore.LocalAndServer);
		}
	}

	/// <summary>
	/// Returns false when offline or when an outer error is caught, and true once every queued
	/// entry has been tried. The stored list is emptied before the loop, so an entry that fails to
	/// parse is logged and dropped. A send that fails while offline is added back by the callback.
	/// </summary>
	public static bool SendQueuedHelpCompletions()
	{
		try
		{
			bool result = false;

			if (!dravalinUtils.IsOnline)
			{
				return result;
			}

			List<string> queuedRequests = zCurrentUser.instance.getListString("QueuedPuzzleHelpCompletions", UserDataStore.LocalAndServer);
			// Emptied before processing, so entries are not replayed a second time if this runs
			// again; only the Local store is written.
			zCurrentUser.instance.setListString("QueuedPuzzleHelpCompletions", new List<string>(0), UserDataStore.Local);

			foreach (string requestData in queuedRequests)
			{
				try
				{
					// Each entry is the object written by sendCompletionAppRequestCallback, for
					// example version 0, level 12 and an ID string.
					Hashtable requestDataObject = (Hashtable)ZMiniJSON.Decode(requestData, ZMiniJSON.EJSONNumberDecoding.eDecodeAsDouble);

					int version = int.MinValue;
					// Only version 0, the value the queueing callback writes, is processed; other
					// entries are logged and skipped.
					if (!JSONHelper.TryGetInt(requestDataObject, "version", ref version) || (version != 0))
					{
						Debug.LogErrorFormat("<color=yellow>Help Completion</color>: Invaild version number \"{0}\" in hashtable from data:\n{1}", version, requestData);
						continue;
					}

					int nLevel = int.MinValue;
					if (!JSONHelper.TryGetInt(requestDataObject, "level", ref nLevel))
					{
						Debug.LogErrorFormat("<color=yellow>Help Completion</color>: Failed to get level from data:\n{0}", requestData);
						continue;
					}

					string sFacebookID = null;
					if (!JSONHelper.TryGetString(requestDataObject, "facebookID", ref sFacebookID))
					{
						Debug.LogErrorFormat("<color=yellow>Help Completion</color>: Failed to get facebookID from data:\n{0}", requestData);
						continue;
					}

					// Replays target the stored ID string rather than a zUser, so the string
					// overloads of the send and callback are used.
					List<string> requestUsers = new List<string>(1);
					requestUsers.Add(sFacebookID);

					CustomAppRequest appRequest = BuildPuzzleHelpCompleted(nLevel);

					bool sendThroughMessages = Config.getValue("PuzzleSharingSuccessThroughMessages", true);
					if (sendThroughMessages)
					{
						appRequest.SendRequestThroughMessages(requestUsers, (bool bSucceeded, int nInvited, string sResponse) => { sendCompletionAppRequestCallback(nLevel, sFacebookID, bSucceeded, nInvited, sResponse); });
					}
					else
					{
						appRequest.SendRequest(requestUsers, (bool bSucceeded, int nInvited, string sResponse) => { sendCompletionAppRequestCallback(nLevel, sFacebookID, bSucceeded, nInvited, sResponse); });
					}
				}
				catch (Exception e)
				{
					Debug.LogErrorFormat("<color=yellow>Help Completion</color>: Failed to process queued help completion request of data:\n{0}\n\nGot error:\n{1}", requestData, e.ToString());
				}
			}

			result = true;
			return result;
		}
		catch (Exception e)
		{
			Debug.LogErrorFormat("<color=yellow>Help Completion</color>: Failed to process queued help completion requests with error:\n{0}", e.ToString());
			return false;
		}
	}

	/// <summary>
	/// Looks up the user's stored ID, defaulting to empty, so that live and replayed sends share
	/// one queueing path.
	/// </summary>
	private static void sendCompletionAppRequestCallback(int nLevel, zUser oUser, bool bSucceeded, int nInvited, string sResponse)
	{
		string sFacebookID = oUser.getString(zUser.data.FacebookId, string.Empty, UserDataStore.LocalAndServer);
		sendCompletionAppRequestCallback(nLevel, sFacebookID, bSucceeded, nInvited, sResponse);
	}

	private static void sendCompletionAppRequestCallback(int nLevel, string sFacebookID, bool bSucceeded, int nInvited, string sResponse)
	{
		// Successful sends, and failures while online, are dropped; only a failure while offline
		// is queued for SendQueuedHelpCompletions.
		if (bSucceeded)
		{
			return;
		}

		if (dravalinUtils.IsOnline)
		{
			return;
		}

		// Appends to the existing list; two offline failures leave two JSON strings, each an
		// object with version 0, the level and the ID.
		List<string> queuedResponse = zCurrentUser.instance.getListString("QueuedPuzzleHelpCompletions", UserDataStore.LocalAndServer);
		Hashtable queuedResponseData = new Hashtable();
		queuedResponseData.Add("version", 0);
		queuedResponseData.Add("level", nLevel);
		queuedResponseData.Add("facebookID", sFacebookID);

		string sStringifiedData = ZMiniJSON.Encode(queuedResponseData);
		queuedResponse.Add(sStringifiedData);

		zCurrentUser.instance.setListString("QueuedPuzzleHelpCompletions", queuedResponse, UserDataStore.Local);
	}

	private void SendLevelEndAnalytics(PuzzleRoundOverEvent e, CustomLevelInfo levelInfo)
	{
	}


	/// <summary>
	/// Asks friends to beat nLevel: the level is stored under the BeatPuzzle gift key with
	/// isrequest true, and the callback passes bWasRequested on to the push notification.
	/// </summary>
	public static CustomAppRequest BuildPuzzleHelpRequest(int nLevel, bool bWasRequested)
	{
		CustomAppRequest customAppRequest = new PuzzleSharingRequest();
		customAppRequest.title = Localization.Get("#puzzle_share_request_title");
		customAppRequest.msg = string.Format(Localization.Get("#puzzle_share_mailbox_need"), nLevel);
		customAppRequest.actionType = Facebook.Unity.OGActionType.SEND;
		customAppRequest.objectID = AppRequestObjectIDs.LifelineRequestID;
		Dictionary<string, object> data = new Dictionary<string, object>();
		customAppRequest.requestData = data;
		customAppRequest.callback = (int nRequests, CustomAppRequest oRequest) => HelpRequestCallback(nRequests, oRequest, bWasRequested);
		data[zFriendFlixUser.getKeyForGiftType( zFriendFlixUser.GiftTypes.BeatPuzzle )] = nLevel;
		data["isrequest"] = true;

		return customAppRequest;
	}

	/// <summary>
	/// When at least one request was sent, records now as the last request time that
	/// GetHelpUnlockTime reads, then tracks the send and pushes with the level taken from
	/// requestData.
	/// </summary>
	private static void HelpRequestCallback(int nRequests, CustomAppRequest request, bool bWasRequested)
	{
		if (nRequests > 0)
		{
			LocalSaveData.setDate("LastUsedPuzzleSharingRequest", DateTime.Now, FBUtil.GetDateFormat());
			LocalSaveData.save();

			Analytics.TrackMessage(request.FacebookIDs, "request", "sent", "BeatPuzzle", "requested");
			zFriendFlixUser.SendPushNotificationForGift(zFriendFlixUser.GiftTypes.BeatPuzzle, zFriendFlixUser.GiftSendMode.Request, bWasRequested, request.FacebookIDs, request.requestData[zFriendFlixUser.getKeyForGiftType(zFriendFlixUser.GiftTypes.BeatPuzzle)]);
		}
		else
		{
			Debug.LogFormat("<color=teal>Push Notification:</color> Not sending push notification to {0} users for Request of BeatPuzzle as the Facebook app request failed.", (request.FacebookIDs == null) ? 0 : request.FacebookIDs.Count);
		}
	}

	/// <summary>
	/// Same shape as the help request, but with the beat message, a different object ID and
	/// isrequest false; its callback pushes in Send mode.
	/// </summary>
	public static CustomAppRequest BuildPuzzleHelpCompleted( int nLevel )
	{
		CustomAppRequest customAppRequest = new PuzzleSharingRequest();
		customAppRequest.title = Localization.Get("#puzzle_share_request_title");
		customAppRequest.msg = string.Format( Localization.Get("#puzzle_share_mailbox_beat"), nLevel);
		customAppRequest.actionType = Facebook.Unity.OGActionType.SEND;
		customAppRequest.objectID = AppRequestObjectIDs.LifelineID;
		Dictionary<string, object> data = new Dictionary<string, object>();
		customAppRequest.requestData = data;
		customAppRequest.callback = HelpRequestCompletedCallback;
		data[zFriendFlixUser.getKeyForGiftType(zFriendFlixUser.GiftTypes.BeatPuzzle)] = nLevel;
		data["isrequest"] = false;

		return customAppRequest ;
	}

	private static void HelpRequestCompletedCallback(int nRequests, CustomAppRequest request)
	{
		if (nRequests > 0)
		{
			zFriendFlixUser.SendPushNotificationForGift(zFriendFlixUser.GiftTypes.BeatPuzzle, zFriendFlixUser.GiftSendMode.Send, true, request.FacebookIDs, request.requestData[zFriendFlixUser.getKeyForGiftType(zFriendFlixUser.GiftTypes.BeatPuzzle)]);
		}
		else
		{
			Debug.LogFormat("<color=teal>Push Notification:</color> Not sending push notification to {0} users for Send of BeatPuzzle as the Facebook app request failed.", (request.FacebookIDs == null) ? 0 : request.FacebookIDs.Count);
		}
	}

	/// <summary>
	/// An offer of help carries no level: the gift value is 1, and allFriendsTab is passed through
	/// as allFriends.
	/// </summary>
	public static CustomAppRequest BuildPuzzleOfferHelpRequest( bool allFriendsTab )
	{
		CustomAppRequest customAppRequest = new PuzzleSharingRequest();
		customAppRequest.title = Localization.Get("#puzzle_share_request_title");
		customAppRequest.msg = Localization.Get("#puzzle_share_mailbox_offer");
		customAppRequest.actionType = Facebook.Unity.OGActionType.SEND;
		customAppRequest.objectID = AppRequestObjectIDs.LifelineOfferID;
		customAppRequest.allFriends = allFriendsTab;
		Dictionary<string, object> data = new Dictionary<string, object>();
		customAppRequest.requestData = data;
		customAppRequest.callback = OfferRequestCallback;

		data[zFriendFlixUser.getKeyForGiftType(zFriendFlixUser.GiftTypes.OfferPuzzleHelp)] = 1;
		data["isrequest"] = true;

		return customAppRequest;
	}

	private static void OfferRequestCallback(int nRequests, CustomAppRequest request)
	{
		if (nRequests > 0)
		{
			Analytics.TrackMessage(request.FacebookIDs, "request", "sent", "OfferHelp", "requested");
			zFriendFlixUser.SendPushNotificationForGift(zFriendFlixUser.GiftTypes.OfferPuzzleHelp, zFriendFlixUser.GiftSendMode.Send, false, request.FacebookIDs);
		}
		else
		{
			Debug.LogFormat("<color=teal>Push Notification:</color> Not sending push notification to {0} users for Send of OfferPuzzleHelp as the Facebook app request failed.", (request.FacebookIDs == null) ? 0 : request.FacebookIDs.Count);
		}
	}

	/// <summary>
	/// Checks run in order and the first failing one returns false. Help needs no active puzzle
	/// context, no replay of a non-current level, a max level not yet main-passed and not FTUE,
	/// lives within PuzzleSharingMaxLives and enough recorded fails.
	/// </summary>
	public bool AllowHelp()
	{
		if (Game.Get.puzzleContext != null)
		{
			return false;
		}

		if (Game.Get.gameState == Game.eStates.puzzle && !Game.Get.selected.isCurrentLevel)
		{
			return false;
		}

		ProgressTracking.Level maxLevel = Game.Get.progressTracking.maxLevel;
		if (maxLevel.mainPassed)
		{
			return false;
		}

		if (maxLevel.levelInfo.isFTUE)
		{
			return false;
		}

		// The default of -1 disables this check; with a threshold of 2, three lives return false
		// and two lives pass.
		int lifeThreshold = Config.getValue("PuzzleSharingMaxLives", -1);
		if (lifeThreshold >= 0)
		{
			if (Game.Get.progressTracking.life.lives > lifeThreshold)
			{
				return false;
			}
		}

		// With the default minimum of 0, any fail count passes.
		int failCount = LocalSaveData.getInt("FailedCurrentLevelCount", 0);
		int minFailsCount = Config.getValue("PuzzleSharingMinFails", 0);
		if (failCount < minFailsCount)
		{
			return false;
		}

		return true;
	}

	/// <summary>
	/// Adds PuzzleSharingWaitHours to the last sent help request; e.g. 10:00 plus 4 hours gives
	/// 14:00. With no saved date the base is DateTime.MinValue, so the result lies in the past.
	/// </summary>
	public DateTime GetHelpUnlockTime()
	{
		DateTime lastRequestTime = LocalSaveData.getDate("LastUsedPuzzleSharingRequest", FBUtil.GetDateFormat(), DateTime.MinValue);

		int waitHours = Config.getValue("PuzzleSharingWaitHours", 0);

		DateTime unlockTime = lastRequestTime.AddHours(waitHours);

		return unlockTime;
	}

	public bool UseNewFlow()
	{
		return Config.getValue("PuzzleSharingNewFlow", false);
	}

	public bool ShouldShowHelpedFriendsCount()
	{
		int helpedCount = GetFriendsHelpedCount();
		bool shouldShow = (helpedCount > 0);

		return shouldShow;
	}

	/// <summary>
	/// Returns null with no side effects if the prefab is missing or no dialog is created;
	/// otherwise raises the hide event, pushes the popup and blocks the back button for 0.3
	/// seconds.
	/// </summary>
	public static GameObject ShowPopup( GameObject prefab )
	{
		if( prefab == null )
		{
			return null;
		}
		
		GameObject panelPopup				= UIGlobal.instance.showModalDialog( prefab );

		if( panelPopup == null )
		{
			return null;
		}
		
		ZEventSystem.Raise( new RequestHideForPopupCreate() );
		
		//push the popup on the popup stack
		UIGlobal.instance.pushPopup( panelPopup, false );
		
		UIGlobal.instance.disableBackbutton( 0.3f );
		return panelPopup;
	}
	
	/// <summary>
	/// Reverses ShowPopup for whichever popup is on top: raises the show event, removes the dialog
	/// and pops the stack.
	/// </summary>
	public static void	HidePopup()
	{
		GameObject panelPopup				= UIGlobal.instance.topPopup();
					
		ZEventSystem.Raise( new RequestShowForPopupDestroy() );
		
		UIGlobal.instance.removeModalDialog(panelPopup, false);
		
		// remove panels from the pop stack
		UIGlobal.instance.popPopup( true, true );
	}
}
