/*
 * Plays one scripted cutscene, steered by animator events and UI button messages that arrive
 * through an event bank registered in OnEnable. Start picks the next game state, checks whether
 * this character's face was already chosen, and sets up the skip button. For face cutscenes, the
 * "CutsceneToPhotoBooth" event freezes animators, scores and particles, dims the scene and opens a
 * photo booth. Every way of picking a head (photo, default guest, guest menu, Facebook friend)
 * ends in DoPhotoboothToCutscene, which saves the user and then either resumes playback or
 * advances the StageSet. Share cutscenes instead grab a screenshot at "FreezeFrame", stop time and
 * swap to a share scene and share UI.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class Cutscene : MonoBehaviour
{
	/// <summary>
	/// World-space height used by CreatePhotoBooth to place the booth instructions. With camera y 0
	/// and orthographic size 5, the target y is (0 + 5 + 2.15 / 2) / 2 = 3.0375.
	/// </summary>
	public float m_ViewAreaHeight = 2.15f;

	[Header("Required for all cutscenes")]
	public bool m_DoFace; // Do a face selection
	public bool m_DoShare; // Take a screenshot
	public bool m_PlayTitleMusic; // Does this cutscene play the music for the stage? 
	public StageSet m_StageSet; // Required. The next stage after this cutscene ends.

	public GameObject m_SkipButtonPrefab;
	private GameObject m_SkipButtonPrefabInstance;
	/// <summary>
	/// The skip button is shown only when this counter is zero or below. Each disable request adds
	/// one and each enable request subtracts one, so overlapping disables stack rather than cancel.
	/// </summary>
	int m_DisableSkipCount;

	[Header("Required for face selection cutscenes")]
	public ChefBuilder m_ChefBuilder;
	public FriendBuilder m_FriendBuilder;
	zUser m_User;

	public GameObject m_DefaultHeadPrefab;
	GameObject m_DefaultHeadInstance;
	public bool m_FlipBlankHead;

	public GameObject m_DimPrefab;
	GameObject m_DimObject;
	/// <summary>
	/// Records each object pushed 3 units forward in z, so MoveObjectsBack undoes exactly those
	/// objects and no others.
	/// </summary>
	private List<GameObject> m_MovedInFrontOfDim = new List<GameObject>();

	public List<GameObject> m_InFrontOfDim; // These will appear in front of the DimPrefab.

	public Transform m_CaptionsRoot;

	public PhotoBoothLauncher m_PhotobBoothLauncher;

	public GuestSelection m_GuestSelection;
	
	public GameObject m_ChooseFacebookPhotoPrefab;
	GameObject m_ChooseFacebookPhotoObject;

	public CharacterType m_Type;

	// Skipping
	bool m_DidSkip = false;
	/// <summary>
	/// Scaled Time.time when the fast-forward skip began. It shortens the wait before the photo
	/// booth opens.
	/// </summary>
	float skipStart = 0;

	public bool		m_DisableSkipBeforePhoto;
	public GameObject m_SkipCover;

	/// <summary>
	/// True while the photo booth opened mid-cutscene is up. It gates DoPhotoboothToCutscene and
	/// the default-head handler, and it stops "CutsceneEnd" from advancing the stage directly.
	/// </summary>
	private bool m_bInPhotoboothFromCutscene = false;
	/// <summary>
	/// Set when "CutsceneEnd" fires while the booth is open, so that DoPhotoboothToCutscene
	/// advances the stage instead of resuming playback.
	/// </summary>
	private bool m_CutsceneEnded = false;
	/// <summary>
	/// Once true, a skip press advances the stage immediately, and analytics log it as part 2.
	/// </summary>
	private bool m_HasDonePhotoboothToCutscene = false;
	private bool m_PhotoAlreadyChosen = false;
	/// <summary>
	/// The head choice passed on to analytics and achievements once the booth closes.
	/// </summary>
	private PhotoBooth.PhotoChoice m_LastPhotoChoice = PhotoBooth.PhotoChoice.none;

	// Playback
	public float m_PausedParticlePlaybackSpeed = 0;
	/// <summary>
	/// Filled by Pause and read by Unpause. Only animators that were enabled at pause time are
	/// recorded, so animators already disabled stay disabled afterwards.
	/// </summary>
	private List<ParticleSystem> m_pParticleSystems = new List<ParticleSystem>();
	private List<Animator> m_pAnimators = new List<Animator>();
	private List<AnimationScore> m_pScores = new List<AnimationScore>();

	[Header("Required for share cutscenes")]
	public ScreenshotFrameInfo m_FrameInfo;
	public string m_ShareHeader;
	public SocialShareText m_ShareText = new SocialShareText();
	/// <summary>
	/// Share scene and share UI objects created in transitionToShareCR; OnDestroy destroys them.
	/// </summary>
	private List<GameObject> m_ShareInstances = new List<GameObject>();
	private ShareScreenshotHelper m_ScreenShotHelper = null;

	// Misc
	private ZEventBank m_EventBank;
	
	public delegate void WorkFunction (GameObject child);

	/// <summary>
	/// These two fields hold the chosen friend and the clashing character while the overwrite
	/// dialog is open. AcceptedOverwrite resets both once it is answered.
	/// </summary>
	private zUser m_SavedChosenFacebookFriend = null;
	private CharacterType m_Collision = CharacterType.None;
	
	void Start()
	{
		CharacterType cinemaType = m_Type;
		if(cinemaType == CharacterType.Chef)
		{
			Analytics.TrackFTUE("Cinema1_Part1");
		}

		// The intro state chooses between puzzle and map from config; every other state asks
		// LevelCutscenes for the state that follows.
		if(Game.Get.gameState == Game.eStates.intro)
		{
			//first time playing, otherwise the level cutscenes will give us wrong results
			if(Config.getValue<bool>("ShowIntroBeforeLevel", true))
			{	//default
				m_StageSet.m_NextState = Game.eStates.puzzle;
			}
			else
			{
				int iLevelId = Config.getValue<int>("StartOnPuzzleBeforeLevel", 0);
				int iMaxLevelId = Game.Get.progressTracking.maxLevel.levelInfo.level;
				// Example: with StartOnPuzzleBeforeLevel 5 and max level 3, the test 3 < 5 holds,
				// so the next state is puzzle. With max level 7 it is map. A negative config value
				// always gives puzzle.
				if(iMaxLevelId < iLevelId || iLevelId < 0)
				{
					m_StageSet.m_NextState = Game.eStates.puzzle;
				}
				else
				{
					m_StageSet.m_NextState = Game.eStates.map;
				}
			}
		}
		else
		{
			m_StageSet.m_NextState = LevelCutscenes.Get.CutscenePlaying();
		}

		// Check to see if we have already done the photo for this character and
		// skip straight to the cutscene if so.
		m_PhotoAlreadyChosen = false;
		// A true unlocked save key for this character type means the face was chosen in an earlier
		// run, because DoCutsceneToPhotobooth sets that key.
		if (m_DoFace && (zCurrentUser.instance.getBool(CharacterRes.GetUnlockedSaveDataKeyForType(m_Type), false, UserDataStore.LocalAndServer)))
		{
			// Don't do the actual photo choice as it has already been done.
			m_PhotoAlreadyChosen = true;
		}

		m_SkipButtonPrefabInstance = UIPrefabber.Build(m_SkipButtonPrefab);
		// The button is hidden with the counter at 1 and shown 3 seconds later when there is no
		// face choice, when skipping before the photo is allowed, or when the photo was already
		// chosen. Otherwise it keeps the state the prefab built it with, and the counter stays 0.
		if(!m_DoFace || !m_DisableSkipBeforePhoto || m_PhotoAlreadyChosen)
		{
			m_SkipButtonPrefabInstance.SetActive(false);
			m_DisableSkipCount = 1;
			StartCoroutine(crDelayShowSkipButton(3.0f));
		}

		// The blank default head is attached only when a face choice is still to come.
		if (!m_PhotoAlreadyChosen)
		{
			ReplaceHeadWithPrefabCreated();
		}

		// Raising an EnterCutsceneStartTitleMusicEvent tells the MusicPlayer to play music for this stage.
		ZEventSystem.Raise(new EnterCutsceneStartTitleMusicEvent(m_PlayTitleMusic));
	}

	/// <summary>
	/// WaitForSeconds counts scaled time, so a changed timeScale stretches or shrinks this delay.
	/// </summary>
	private IEnumerator crDelayShowSkipButton(float fDelay)
	{
		yield return new WaitForSeconds(fDelay);
		DisableSkip(false);
	}

	/// <summary>
	/// Example without a skip: Start sets 1 and the delayed call brings it to 0, showing the
	/// button. Opening the booth brings it to 1 and hides it, and Unpause returns it to 0 and shows
	/// it.
	/// </summary>
	private void DisableSkip(bool bDisable)
	{
		if (bDisable)
		{
			m_DisableSkipCount++;
			if (m_DisableSkipCount > 0 && m_SkipButtonPrefabInstance.activeSelf)
			{
				m_SkipButtonPrefabInstance.SetActive(false);
			}
		}
		else
		{
			m_DisableSkipCount--;
			if (m_DisableSkipCount <= 0 && !m_SkipButtonPrefabInstance.activeSelf)
			{
				m_SkipButtonPrefabInstance.SetActive(true);
			}
		}

	}

	/// <summary>
	/// Builds the default head with no parent and attaches it to whichever body ReplaceHeadWith
	/// picks. With m_FlipBlankHead set, negating the x scale mirrors the head.
	/// </summary>
	private void ReplaceHeadWithPrefabCreated()
	{
		m_DefaultHeadInstance = Prefabber.Build(m_DefaultHeadPrefab, null, false, false);
		if (m_DefaultHeadInstance != null)
		{
			HeadBase head = m_DefaultHeadInstance.GetComponent<HeadBase>();
			if (head != null)
			{
				ReplaceHeadWith (head);
				if (m_FlipBlankHead)
				{
					// This is to fake using texture layers
					Vector3 v = head.transform.localScale;
					v.x = -v.x;
					head.transform.localScale = v;
				}
			}
		}
	}

	/// <summary>
	/// The listeners live only while this object is enabled; OnDisable removes them all.
	/// </summary>
	void OnEnable()
	{
		m_EventBank = new ZEventBank(new ZEventBank.ListenerSet[]
		{
			ZEventBank.Listener<UIMessageEvent>(OnUIMessage),
			ZEventBank.Listener<AnimatorEvent>(OnAnimatorEvent),
			ZEventBank.Listener<PhotoboothDoneEvent>(OnPhotoboothDoneEvent),
			ZEventBank.Listener<PhotoboothChoseDefaultHeadEvent>(OnPhotoboothChoseDefaultHeadEvent),
			ZEventBank.Listener<GuestSelectionFinishedEvent>(OnGuestSelectionFinishedEvent),
			ZEventBank.Listener<UIFriendChooseEvent>(OnUIFriendChooseEvent)
		});
	}

	void OnDisable()
	{
		m_EventBank.RemoveAll();
		// Any fast-forward (10) or freeze (0) set by this cutscene is undone, so it cannot carry
		// into the next stage.
		Time.timeScale = 1.0f;
	}

	/// <summary>
	/// Destroys the separately built skip button and share objects, then empties the list.
	/// </summary>
	void OnDestroy()
	{
		ZDestroy.Destroy(m_SkipButtonPrefabInstance, 0, true);
		foreach (GameObject share in m_ShareInstances)
		{
			ZDestroy.Destroy(share, 0, true);
		}
		m_ShareInstances.Clear();
	}

	public void OnUIMessage(UIMessageEvent e)
	{
		switch (e.buttonZ.m_ClickCommand)
		{
			case "skip":
			{
					CharacterType cinemaType = m_Type;
					if(cinemaType == CharacterType.Chef)
					{
						if(m_HasDonePhotoboothToCutscene == false)
						{
							Analytics.Click("SkipCinema1Part1", string.Empty);
						}
						else
						{
							Analytics.Click("SkipCinema1Part2", string.Empty);
						}
					}


				// If the face choice is still pending, the skip cannot jump ahead: the cutscene
				// runs at 10x speed behind the skip cover until "CutsceneToPhotoBooth" fires. In
				// every other case the stage advances at once.
				if(m_DoFace && m_HasDonePhotoboothToCutscene == false && m_PhotoAlreadyChosen == false)
				{
					skipStart = Time.time;
					if(m_CaptionsRoot != null)
						m_CaptionsRoot.gameObject.SetActive(false);
					m_SkipCover.SetActive(true);
					Time.timeScale = 10;
					m_DidSkip = true;

					DisableSkip(true);
				}
				else
				{
					m_StageSet.Next();
				}
				break;
			}
			case "NoThanks":
			{
				m_StageSet.Next();
				break;
			}
		}
	}

	private void OnAnimatorEvent(AnimatorEvent e)
	{
		switch (e.animatorEvent)
		{
			// This happens in the middle of the cutscene. The cutscene should freeze and bring up
			// the UI to switch characters / choose a photo.
			case "CutsceneToPhotoBooth":
			{
				// The stage set's timeout is set to 0 before the face-choice check.
				if (m_StageSet != null)
				{
					m_StageSet.m_TimeOut = 0.0f;
				}

				if (m_DoFace && !m_PhotoAlreadyChosen)
				{
					Debug.Log("CutsceneToPhotoBooth");
					Pause();

					// Pause has reset timeScale to 1, and elapsed scaled time is divided by 10 to
					// get real time. Example: 3 scaled seconds since the skip is about 0.3 real
					// seconds, leaving a 0.2 s wait, so the cover shows for about half a second in
					// all. From 5 scaled seconds on, the delay is zero or negative.
					if(m_DidSkip)
					{
						float delay = 0.5f;
						delay -= (Time.time - skipStart) / 10.0f;

						StartCoroutine(crCutsceneToPhotoboothDelayed(delay));
					}
					else
					{
						DoCutsceneToPhotobooth();
					}
				}
				break;
			}
			// Share cutscenes ignore this event. If the booth is open, the advance is deferred to
			// DoPhotoboothToCutscene through m_CutsceneEnded.
			case "CutsceneEnd":
				if (!m_DoShare)
				{
					m_CutsceneEnded = true;

					if (!m_bInPhotoboothFromCutscene)
					{
						m_StageSet.Next();
					}
				}
				break;
			// Freezes at the share frame: the screenshot is requested, then time stops. This is
			// why transitionToShareCR measures its wait in real time.
			case "FreezeFrame":
			{
				if (m_DoShare)
				{
					TakeScreenshot();
					ZEventSystem.Raise (new CutsceneFreeze());
					Time.timeScale = 0;
					
					if (m_SkipButtonPrefabInstance != null)
					{
							DisableSkip(true);
					}
				}
				break;
			}
		}
	}

	private IEnumerator crCutsceneToPhotoboothDelayed(float delay)
	{
		yield return new WaitForSeconds(delay);
		DoCutsceneToPhotobooth ();
	}

	/// <summary>
	/// The booth flag is set first so that the booth's done and default-head events are accepted. A
	/// non-chef character gets a fresh empty user and its unlocked key is saved now, so a later
	/// Start treats the photo as already chosen. The chef keeps the current user and requests
	/// auto-authentication if none was requested yet.
	/// </summary>
	private void DoCutsceneToPhotobooth()
	{
		m_bInPhotoboothFromCutscene = true;
		m_SkipCover.SetActive(false);
		DisableSkip(true);

		HideCaptions ();
		ShowDimmer ();
		MoveObjectsInFrontOfDimmer();
		if(m_Type != CharacterType.Chef) //Chef always uses the old user, this is the FTUE
		{
			m_User = CharacterRes.ReplaceWithNewEmptyUser(m_Type);
			zCurrentUser.instance.setBool(CharacterRes.GetUnlockedSaveDataKeyForType(m_Type), true, UserDataStore.LocalAndServer);
		}
		else
		{
			m_User = zCurrentUser.instance;
			if(!GameMetaPlatform.instance.m_bAutoAuthenticateRequested)
			{
				GameMetaPlatform.instance.AttemptAutoAuthenticate();
			}
		}
		CreatePhotoBooth ();
	}

	/// <summary>
	/// Also reopens the booth after a cancelled guest menu, a closed friend chooser or a failed
	/// login. The instructions y is moved to the view-area midpoint using each camera whose culling
	/// mask includes the instructions' layer (1 &lt;&lt; layer tests that bit). The label text is
	/// then localized by character type.
	/// </summary>
	private void CreatePhotoBooth()
	{
		PhotoBooth photoBooth = m_PhotobBoothLauncher.CreateBooth(m_User);
		GameObject instr = photoBooth.m_Instructions;
		if (instr != null)
		{
			Vector3 vCenter = new Vector3(0.0f, (Camera.main.transform.position.y + Camera.main.orthographicSize + m_ViewAreaHeight / 2.0f) / 2.0f, 0.0f);
			vCenter = Camera.main.WorldToScreenPoint(vCenter);
			// clever way to check if this camera can see the msg
			bool bVisible = false;
			Camera[] arrCams = new Camera[Camera.allCamerasCount];
			Camera.GetAllCameras(arrCams);
			int iLayerMask = instr.layer;
			foreach (var cam in arrCams)
			{
				if ((cam.cullingMask & (1 << iLayerMask)) != 0)
				{
					bVisible = true;
					vCenter = cam.ScreenToWorldPoint(vCenter);
				}
			}
			if (bVisible)
			{
				Vector3 vFin = instr.transform.position;
				vFin.y = vCenter.y;
				instr.transform.position = vFin;
			}
			instr.GetComponent<UILabel>().text = Localization.Get("#PhotoBooth_Choose_Head_" + CharacterRes.GetCharacterStringFromType(m_Type));
		}
	}

	/// <summary>
	/// The early return makes this run only while the booth flag is set. Steps: save the head icon
	/// and users, rebuild heads, post analytics, remove the booth, undim, move objects back and try
	/// achievements. After that it either advances the stage or resumes playback.
	/// </summary>
	private void DoPhotoboothToCutscene()
	{
		if (!m_bInPhotoboothFromCutscene)
		{
			return;
		}

		CharacterType cinemaType = m_Type;
		if(cinemaType == CharacterType.Chef)
		{
			Analytics.TrackFTUE("Cinema1_Part2");
		}

		Debug.Log("Saving User (coords) using " + m_User.getString("HeadTextureCoordinates", "none", UserDataStore.LocalAndServer));
		Debug.Log("Saving User (iscameraphoto) using " + m_User.getBool("HeadTexutreIsCameraPhoto", false, UserDataStore.LocalAndServer));
		Debug.Log("Saving User (head) using " + m_User.getString("GuestHeadName", "none", UserDataStore.LocalAndServer));
		Debug.Log("Saving User (cutscene) using " + m_User.getString("CutsceneCharacterType", "none", UserDataStore.LocalAndServer));
		m_User.saveIcon("HeadTexture");
		zUserManager.instance.saveUsers();

		RebuildHeads ();
		PostAnalytics(m_LastPhotoChoice);

		m_PhotobBoothLauncher.DestroyBooth();
		HideDimmer();
		MoveObjectsBack();
		AttemptUnlockAchievements(m_Type, m_LastPhotoChoice);

		// Careful not to use Game.Get.gameState here as this is
		// set to the next game state in a fade.
		if (m_CutsceneEnded || m_DidSkip)
		{
			// The cutscene ended during the photobooth, go to next state.
			m_StageSet.Next();
		}
		else
		{
			// Continue the cutscene.
			Unpause();
			// The flag is cleared only on the resume path, so later done events return early.
			m_bInPhotoboothFromCutscene = false;
			m_HasDonePhotoboothToCutscene = true;
		}

	}

	/// <summary>
	/// Only the Rival with a photo, album or Facebook choice unlocks an achievement; premade and
	/// none do nothing.
	/// </summary>
	public static void AttemptUnlockAchievements(CharacterType eCharacterType, PhotoBooth.PhotoChoice ePhotoChoice)
	{
		switch(eCharacterType)
		{
			case CharacterType.Rival:
			{
				switch(ePhotoChoice)
				{
					case PhotoBooth.PhotoChoice.photo:
					case PhotoBooth.PhotoChoice.album:
					case PhotoBooth.PhotoChoice.facebook:
					{
						GameMetaPlatform.instance.UnlockAchievement(GameMetaPlatform.Achievement.RivalPhoto);
						break;
					}
				}
				break;
			}
		}
	}

	/// <summary>
	/// Depth-first walk that handles each parent before its children. A null or destroyed object
	/// stops that branch.
	/// </summary>
	public static void DoRecursive(GameObject gameObject, WorkFunction workFunction)
	{
		if(gameObject)
		{
			workFunction(gameObject);
			foreach (Transform child in gameObject.transform)
			{
				DoRecursive (child.gameObject, workFunction);
			}
		}
	}

	/// <summary>
	/// timeScale goes back to 1 so a skip fast-forward stops and the delayed booth coroutine waits
	/// in normal time. The lists are cleared so Unpause restores only what this pause changed.
	/// </summary>
	private void Pause()
	{
		Time.timeScale = 1.0f;

		m_pAnimators.Clear();
		m_pParticleSystems.Clear();
		m_pScores.Clear();
		if (m_StageSet != null)
		{
			m_StageSet.Pause();
		}

		DoRecursive(gameObject, delegate(GameObject pInstance) 
			{
				Animator animator = pInstance.GetComponent<Animator>();
				if(animator != null) 
				{
					if(animator.enabled)
					{
						animator.enabled = false;
						m_pAnimators.Add(animator);
					}
				}
				AnimationScore pScore = pInstance.GetComponent<AnimationScore>();
				if(pScore != null)
				{
					m_pScores.Add(pScore);
					pScore.Pause();
				}
				ParticleSystem ps = pInstance.GetComponent<ParticleSystem>();
				if(ps != null)
				{
					ps.playbackSpeed = m_PausedParticlePlaybackSpeed;
					m_pParticleSystems.Add(ps);
				}
			}
		);
	}

	/// <summary>
	/// Balances the DisableSkip(true) in DoCutsceneToPhotobooth. The null checks skip components
	/// destroyed while paused.
	/// </summary>
	private void Unpause()
	{
		DisableSkip(false);

		if (m_StageSet != null)
		{
			m_StageSet.Unpause();
		}
		foreach (Animator animator in m_pAnimators)
		{
			if(animator != null)
			{
				animator.enabled = true;
			}
		}
		foreach (AnimationScore pScore in m_pScores)
		{
			if(pScore != null)
			{
				pScore.Unpause();
			}
		}
		foreach (ParticleSystem particle in m_pParticleSystems)
		{
			if(particle != null)
			{
				particle.playbackSpeed = 1.0f; // Must play at original speed or particles will sit and then burst out.
			}
		}
	}

	/// <summary>
	/// Hides only the direct children of the captions root, leaving the root active.
	/// </summary>
	private void HideCaptions()
	{
		if (m_CaptionsRoot == null)
		{
			return;
		}

		foreach (Transform caption in m_CaptionsRoot)
		{
			caption.gameObject.SetActive (false);
		}
	}

	/// <summary>
	/// The dimmer is built once under this transform and reused; its animator's "Dimmer" bool
	/// drives the fade.
	/// </summary>
	private void ShowDimmer()
	{
		if (m_DimObject == null)
		{
			m_DimObject = Prefabber.Build (m_DimPrefab, transform, true, false);
		}

		Animator animator = m_DimObject.GetComponentInChildren<Animator>();
		animator.SetBool("Dimmer", true);
	}

	private void HideDimmer()
	{
		if (m_DimObject != null)
		{
			Animator animator = m_DimObject.GetComponentInChildren<Animator>();
			animator.SetBool("Dimmer", false);
		}
	}

	/// <summary>
	/// The chef's head is replaced with a pool head set up from m_User; the friend builder rebuilds
	/// from the same user.
	/// </summary>
	private void RebuildHeads()
	{
		// The only ones that need to be rebuilt are the ones that use the UserHead script as these have their
		// icon read from the currentUser at the start of the cutscene. This could be changed, allowing us
		// to remove UserHead completely and rely on headbuilder which sets the GuestHead when building.
		if (m_ChefBuilder != null)
		{
			Body body = m_ChefBuilder.chef;
			body.RemoveHead();
			HeadBase headBase = Game.Get.headPool.GetHeadUser();
			UserHead head = headBase.GetComponent<UserHead>();
			head.setup (m_User);
			body.AttachHead(headBase, true);
		}
		if (m_FriendBuilder != null)
		{
			m_FriendBuilder.RebuildHead(m_User);
		}
	}

	/// <summary>
	/// If both builders are set, the friend builder's object is used. The dimmer is positioned from
	/// the main object's point at local z -1.
	/// </summary>
	private void MoveObjectsInFrontOfDimmer()
	{
		GameObject mainObject = null;
		if (m_ChefBuilder != null)
		{
			mainObject = m_ChefBuilder.gameObject;
		}
		if (m_FriendBuilder != null)
		{
			mainObject = m_FriendBuilder.gameObject;
		}

		if (mainObject != null)
		{
			MoveObjectInFrontOfDim (mainObject);
			m_DimObject.transform.localPosition = mainObject.transform.TransformPoint(0, 0, -1f);
		}
		
		if (m_InFrontOfDim != null)
		{
			for (int i=0; i<m_InFrontOfDim.Count; i++)
			{
				MoveObjectInFrontOfDim (m_InFrontOfDim[i]);
			}
		}
	}

	/// <summary>
	/// The list is cleared afterwards, so a second call does nothing.
	/// </summary>
	private void MoveObjectsBack()
	{
		for (int i=0; i<m_MovedInFrontOfDim.Count; i++)
		{
			MoveObjectBack (m_MovedInFrontOfDim[i]);
		}
		m_MovedInFrontOfDim.Clear ();
	}

	/// <summary>
	/// Adds 3 to local z; MoveObjectBack subtracts the same 3.
	/// </summary>
	private void MoveObjectInFrontOfDim(GameObject go)
	{
			Vector3 pos = go.transform.localPosition;
			pos.z += 3f;
			go.transform.localPosition = pos;
			m_MovedInFrontOfDim.Add (go);
	}

	private void MoveObjectBack(GameObject go)
	{
		Vector3 pos = go.transform.localPosition;
		pos.z -= 3;
		go.transform.localPosition = pos;
	}

	/// <summary>
	/// The choice is read from the launcher before the return flow. ProgressWithDefaultGuestHead
	/// calls this with null; the event argument is not read.
	/// </summary>
	private void OnPhotoboothDoneEvent(PhotoboothDoneEvent e)
	{
		m_LastPhotoChoice = m_PhotobBoothLauncher.GetPhotoChoice();
		DoPhotoboothToCutscene();
	}

	/// <summary>
	/// Facebook requests go to the friend chooser, logging in first if needed. Otherwise the guest
	/// menu is shown when allowed, else the default head is applied. In every branch the booth is
	/// destroyed afterwards.
	/// </summary>
	private void OnPhotoboothChoseDefaultHeadEvent(PhotoboothChoseDefaultHeadEvent e)
	{
		if (!m_bInPhotoboothFromCutscene)
		{
			return;
		}

		if (e.m_FacebookFriends)
		{
			if (zCurrentUser.instance.isLoggedIn ())
			{
				ShowChooseFacebookFriends ();
			}
			else
			{
				StartCoroutine (crLoginToFacebook ());
			}
		}
		else if (ShouldShowGuestSelection(m_Type))
		{
			m_GuestSelection.ShowMenu(m_Type);
		}
		else
		{
			ProgressWithDefaultGuestHead();
		}

		m_PhotobBoothLauncher.DestroyBooth();
	}

	/// <summary>
	/// The chef follows the "ShowGuestSelection" config (default true), the sous chef always shows
	/// it, and every other type returns false.
	/// </summary>
	public static bool ShouldShowGuestSelection(CharacterType type)
	{
		if (type == CharacterType.Chef)
		{
			return Config.getValue<bool>("ShowGuestSelection", true);
		}
		else if (type == CharacterType.SousChef)
		{
			// We always show the guest selectiuon for the sous chef, because its fun.
			return true;
		}
		return false;
	}

	/// <summary>
	/// The login helper is disposed once its coroutine ends. On success, friends are synced before
	/// the chooser opens; on failure, the booth is shown again.
	/// </summary>
	private IEnumerator crLoginToFacebook()
	{
		using (var oLoginHelper = new UIShare.LoginHelper())
		{
			yield return StartCoroutine(oLoginHelper.Login());
		}

		if (zCurrentUser.instance.isLoggedIn())
		{
			yield return StartCoroutine(GrabFacebookFriends());
			ShowChooseFacebookFriends();
		}
		else
		{
			CreatePhotoBooth();
		}

	}

	/// <summary>
	/// The busy dialog stays up while the friend data manager syncs, polled once a frame, plus
	/// another 0.5 s.
	/// </summary>
	private IEnumerator GrabFacebookFriends()
	{
		ZEventSystem.Raise(new ShowBusyDialogEvent(true, true, true));
		while(zFriendFlixFriendDataManager.instance.isSyncing())
		{
			yield return null;
		}
		// Wait for system refresh to finish
		yield return new WaitForSeconds(0.5f);
		ZEventSystem.Raise(new ShowBusyDialogEvent(false, true, true));
	}

	// Failure case for everything that kicks up a photobooth, preset chosen, guest chosen
	// and facebook chosen. Should only be hit of server fails or Facebook registration fails.
	// NOTE : Does not handle replacing cutscene characters back to what they were previously as
	// we don't have an example of such use event at this point. If you get a cutscene character
	// test what happens during handling this clause.
	private void ProgressWithDefaultGuestHead()
	{
		// The stored texture coordinates are cleared and the camera-photo flag is set false, so
		// the head comes from GuestHeadName.
		m_User.setString("LocalHeadTextureCoordindates", string.Empty, UserDataStore.Local);
		m_User.setString("HeadTextureCoordinates", string.Empty, UserDataStore.LocalAndServer);
		m_User.setBool("HeadTexutreIsCameraPhoto", false, UserDataStore.LocalAndServer);
		string head = CharacterRes.GetCharacterDefaultHead(m_Type);
		m_User.setString("GuestHeadName", head, UserDataStore.LocalAndServer);
		OnPhotoboothDoneEvent(null); 		// Done
	}

	/// <summary>
	/// Example: a selection with no guest head resource falls back to the character's default head.
	/// A cancel reopens the booth.
	/// </summary>
	private void OnGuestSelectionFinishedEvent(GuestSelectionFinishedEvent e)
	{
		m_GuestSelection.HideMenu();
		if (e.success)
		{
			string head = CharacterRes.GetCharacterDefaultHead(m_Type);
			if(ChefGuestHeads.Get.GetGuestHeadResource(e.selection) != null)
			{
				head = e.selection;
			}

			m_User.setString("GuestHeadName", head, UserDataStore.LocalAndServer);
			m_LastPhotoChoice = PhotoBooth.PhotoChoice.premade;
			DoPhotoboothToCutscene();
		}
		else
		{
			if(m_Type == CharacterType.Chef)
			{
				Analytics.Click("GuestChefCancel", string.Empty);
			}

			CreatePhotoBooth();
		}
	}
	
	private void OnUIFriendChooseEvent(UIFriendChooseEvent e)
	{
		HideChooseFacebookFriends();

		// Cannot have multiple head using the same facebook ID
		m_Collision = CharacterRes.CheckForFacebookFriendDuplication(e.User.getString(zUser.data.FacebookId, "Bad", UserDataStore.LocalAndServer));
		if(m_Collision == CharacterType.None)
		{
			SetUser(e.User);
		}
		else
		{
			m_SavedChosenFacebookFriend = e.User;
			CharacterRes.ShowOverwriteFacebookSettingDialog(m_Collision, AcceptedOverwrite, false);
		}
	}

	/// <summary>
	/// On accept, the clashing character is reset: the chef to the current user, others to a new
	/// empty user. Its head is registered, and matching FriendBuilder children, including inactive
	/// ones, are rebuilt before the saved friend is assigned. On decline the chooser reopens.
	/// </summary>
	private void AcceptedOverwrite(bool accepted)
	{
		if (accepted) 
		{
			zUser u = m_Collision == CharacterType.Chef ? zCurrentUser.instance : CharacterRes.ReplaceWithNewEmptyUser(m_Collision);
			// Kept as its choice; the chef goes back to the player's own user (as in DoCutsceneToPhotobooth).
			Game.Get.headPool.AddCutsceneCharacterHead(u, m_Collision);
			FriendBuilder[] friend = this.GetComponentsInChildren<FriendBuilder>(true);
			for (int i=0; i < friend.Length; i++) 
			{
				if (friend [i].m_CutsceneCharacterType == m_Collision) 
				{
					friend [i].RebuildHead (u);
				}
			}
			SetUser(m_SavedChosenFacebookFriend);
		}
		else 
		{
			ShowChooseFacebookFriends ();
		}
		m_Collision = CharacterType.None;
		m_SavedChosenFacebookFriend = null;
	}

	/// <summary>
	/// The friend becomes this character's user with the default guest head name, its head is
	/// registered in the pool, and the choice is recorded as facebook before returning to the
	/// cutscene.
	/// </summary>
	private void SetUser(zUser user)
	{
		m_User = user;
		string head = CharacterRes.GetCharacterDefaultHead(m_Type);
		m_User.setString("GuestHeadName", head, UserDataStore.LocalAndServer);
		Game.Get.headPool.AddCutsceneCharacterHead(m_User, m_Type);
		m_LastPhotoChoice = PhotoBooth.PhotoChoice.facebook;
		DoPhotoboothToCutscene();
	}

	/// <summary>
	/// Bodies are built on first use. If both builders exist, the friend body receives the head.
	/// </summary>
	private void ReplaceHeadWith(HeadBase newHead)
	{
		Body body = null;
		if (m_ChefBuilder != null)
		{
			if (m_ChefBuilder.chef == null)
			{
				m_ChefBuilder.BuildChef(true);
			}
			body = m_ChefBuilder.chef;
		}
		if (m_FriendBuilder != null)
		{
			if (m_FriendBuilder.body == null)
			{
				m_FriendBuilder.BuildFriend();
			}
			body = m_FriendBuilder.body;
		}
		if (body != null)
		{
			body.AttachHead(newHead, true);
		}
	}

	/// <summary>
	/// Built only once while it is shown; its exit callback closes it and reopens the booth.
	/// </summary>
	private void ShowChooseFacebookFriends()
	{
		if (m_ChooseFacebookPhotoObject == null)
		{
			m_ChooseFacebookPhotoObject = UIPrefabber.Build(m_ChooseFacebookPhotoPrefab);
			UIFacebookFriendSettings facebookFriendSettings = m_ChooseFacebookPhotoObject.GetComponent<UIFacebookFriendSettings>();
			facebookFriendSettings.ExitCallback = delegate
			{	
				HideChooseFacebookFriends();
				CreatePhotoBooth();
			};
		}
	}

	/// <summary>
	/// The reference is cleared so the next ShowChooseFacebookFriends builds a new chooser.
	/// </summary>
	private void HideChooseFacebookFriends()
	{
		if (m_ChooseFacebookPhotoObject != null)
		{
			ZDestroy.Destroy(m_ChooseFacebookPhotoObject, 0, true);
			m_ChooseFacebookPhotoObject = null;
		}
	}

	public void PostAnalytics(PhotoBooth.PhotoChoice sChoice)
	{
		ZEventSystem.Raise(new UserProgressUpdatedEvent());
		// The guest head name is reported only for premade choices; every other choice sends null.
		string pGuestHead = (sChoice == PhotoBooth.PhotoChoice.premade) ? m_User.getString("GuestHeadName", "none", UserDataStore.LocalAndServer) : null;
		Analytics.TrackCount("photo_cutscene", 1, m_Type.ToString(), sChoice.ToString(), pGuestHead);
	}
	
	private void TakeScreenshot()
	{
		PhotoUtils.CustomScreenShotInfo screenshotInfo = new PhotoUtils.CustomScreenShotInfo ();
		screenshotInfo.m_Camera = Camera.main;
		screenshotInfo.m_fDesiredAspectRatio = 1.9047619f;		//account for a hack where the aspectratio is bigger. We need to preserve character proportions.
		screenshotInfo.m_fScaleOrthoSize = 1.75f;	// Zoom out a bit so we can avoid shots being too close to character
		// A world-space crop is used only when the frame info and both corners are set, and the
		// frame object is hidden for the capture. Otherwise the capture is not world-bounded.
		if(m_FrameInfo != null && m_FrameInfo.m_BottomRightCorner != null && m_FrameInfo.m_TopLeftCorner != null)
		{
			screenshotInfo.m_WorldSpaceBottomRight = m_FrameInfo.m_BottomRightCorner.transform.position;
			screenshotInfo.m_WorldSpaceTopLeft = m_FrameInfo.m_TopLeftCorner.transform.position;
			screenshotInfo.m_WorldSpaceDefined = true;
			screenshotInfo.m_DisableForScreenshot.Add(m_FrameInfo.m_Frame);
		}
		else
		{
			screenshotInfo.m_WorldSpaceDefined = false;
		}
		PhotoUtils.Get.makeScreenshotTextureCR(null, OnScreenshotComplete, screenshotInfo);
	}
	
	private void OnScreenshotComplete(Texture2D texture, List<SharePhotoTag> oTags)
	{
		StartCoroutine (transitionToShareCR (texture, oTags));
	}
	
	/// <summary>
	/// The 0.5 s wait uses real time because timeScale is 0 after "FreezeFrame". The share scene is
	/// kept only if its helper and camera exist, and this object is then deactivated, which runs
	/// OnDisable. A failed build is destroyed.
	/// </summary>
	private IEnumerator transitionToShareCR(Texture2D texture, List<SharePhotoTag> oTags)
	{
		float startTime = Time.realtimeSinceStartup;
		while (Time.realtimeSinceStartup - startTime < 0.5f)
		{
			yield return null;
		} 
		GameObject oShareCommonInstance = null;
		ShareScreenshotHelper oShareScreenShotHelper = null;
		oShareCommonInstance = Prefabber.Build (IntermittentShareManager.instance.GetCommonScenePrefab (), transform, false, false);
		if (oShareCommonInstance != null) {
			oShareScreenShotHelper = oShareCommonInstance.GetComponent<ShareScreenshotHelper> ();
		}
		if (oShareCommonInstance != null && oShareScreenShotHelper != null && oShareScreenShotHelper.m_Camera != null) {
			m_ShareInstances.Add (oShareCommonInstance);
			m_ScreenShotHelper = oShareScreenShotHelper;
			gameObject.SetActive (false);
		} else {
			ZDestroy.Destroy (oShareCommonInstance, 0, true);
		}
		
		if (m_ScreenShotHelper != null)
		{
			if(m_ScreenShotHelper.m_Canvas != null)
			{
				m_ScreenShotHelper.m_Canvas.SetActive(true);
				// The captured screenshot becomes the share canvas texture.
				m_ScreenShotHelper.m_Canvas.GetComponent<Renderer>().material.mainTexture = texture;
			}
			if (m_ScreenShotHelper.m_flash != null)
			{
				m_ScreenShotHelper.m_flash.SetActive (true);
			}
			if (m_ScreenShotHelper.m_Logo != null)
			{
				m_ScreenShotHelper.m_Logo.SetActive(true);
			}
			if(m_ScreenShotHelper.m_Header != null)
			{
				m_ScreenShotHelper.m_Header.text = m_ShareHeader;
			}
			
			m_ScreenShotHelper.FacebookFriendTags = oTags;
		}
		
		// The share UI is built only when a share scene was kept. It receives the stage set and
		// share text so it can continue to the next stage.
		if (m_ShareInstances.Count > 0 && m_ScreenShotHelper != null)
		{
			GameObject uiInstance = UIPrefabber.Build(IntermittentShareManager.instance.GetCommonUIPrefab());
			m_ShareInstances.Add (uiInstance);
			
			UIShare pUIShare = uiInstance.GetComponent<UIShare>();
			if (pUIShare != null)
			{
				pUIShare.SetupWithHelper(m_ScreenShotHelper);
				pUIShare.m_ShareType = UIShare.ShareType.Cutscene;
				pUIShare.m_ShareName = name;
				pUIShare.m_StageSet = m_StageSet;
				pUIShare.m_ShareText = m_ShareText;
			}
		}
	}
}
