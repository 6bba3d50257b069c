using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The program's start and its state machine. The first scene's root object (Resources/Game) carries
/// it, with its inspector values and the persistent system objects as children; it builds the
/// system prefabs that live beside them, loads the config, the user's progress and the pools.
/// States are built from prefabs under the Game and torn down when the next state begins.
/// </summary>
public class Game : MonoBehaviour
{
	public enum eStates
	{
		intro,
		intro_cutscene,
		outro_cutscene,
		queued_cutscene,
		map,
		puzzle,
		gameevent,
		chefshop,
		login,
		none
	}

	public enum eQuality
	{
		low,
		normal,
		high
	}

	[Serializable]
	public class StateInfo
	{
		public eStates m_State;
		public string m_Resource;
	}

	public static Game Get { get; private set; }

	public static eQuality qualityLevel = eQuality.normal;

	private const string INTRO_PLAYED_KEY = "GameIntroPlayed";

	public List<StateInfo> m_States = new List<StateInfo>();
	public string m_IntroCutscene;
	public PuzzleLevelGame m_PuzzleLevelGame;
	public CommonLevelSetRes m_LevelSetPrefabs;
	public BodyAsset[] m_BodyAssets;
	public GameObject m_ChefPrefab;
	public GameObject m_PFBaseHead;
	public Transform tBodiesAndHeads;
	public Transform m_StateParent;
	// The persistent system objects kept as prefabs of their own, built under m_SystemParent.
	public List<GameObject> m_SystemPrefabs = new List<GameObject>();
	public Transform m_SystemParent;
	// Seconds the end of a round shows before the game moves on, when no round-over screen does.
	public float m_RoundOverWait = 1.5f;

	[NonSerialized] public CutsceneAnimInfo m_pCurrentCutsceneAnimInfo;

	public eStates gameState { get; private set; }
	public eStates queuedState { get; private set; }
	public bool puzzleRoundInProgress { get; private set; }

	public bool HeadRebuildRequested { get; set; }
	public bool ReloadRequested { get; set; }

	public LevelInfo selected { get; private set; }
	public int selectedLevelIndex { get { return selected != null ? selected.levelIndex : -1; } }
	public PuzzleContext puzzleContext { get; set; }

	public ProgressTracking progressTracking { get; private set; }
	public PuzzleLevelGame puzzleLevelGame { get { return m_PuzzleLevelGame; } }
	public CommonLevelSetRes levelSetPrefabs { get { return m_LevelSetPrefabs; } }
	public PowerupInventoryEvent powerupInventory { get; private set; }
	public HeadPool headPool { get; private set; }
	public BodyPool bodyPool { get; private set; }

	public GameObject stateObject { get { return m_StateObject; } }

	private GameObject m_StateObject;
	private bool m_bChanging;
	private ZEventBank m_EventBank;

	void Awake()
	{
		Get = this;
		gameState = eStates.none;
		queuedState = eStates.none;

		if (tBodiesAndHeads == null)
		{
			tBodiesAndHeads = new GameObject("BodiesAndHeads").transform;
			tBodiesAndHeads.SetParent(transform, false);
		}
		if (m_StateParent == null)
		{
			m_StateParent = transform;
		}

		// The input tracker makes itself on first use; the board and the map read its events.
		_ = InputTracker.Get;
		foreach (GameObject pfSystem in m_SystemPrefabs)
		{
			Instantiate(pfSystem, m_SystemParent != null ? m_SystemParent : transform, false).name = pfSystem.name;
		}

		progressTracking = new ProgressTracking();
		powerupInventory = PowerupInventoryEvent.instance;
		BuildPools();

		m_EventBank = new ZEventBank(
			ZEventBank.Listener<GameRequestStateEvent>(OnGameRequestStateEvent),
			ZEventBank.Listener<PuzzleRoundOverEvent>(OnPuzzleRoundOverEvent)
		);
	}

	void Start()
	{
		if (Get != this)
		{
			return;
		}

		// Every system is awake and listening now: the config arrives (running the callbacks that
		// waited for it), then the CDN's manifest.
		GameConfig.Load();
		ZAssetBundleSystem.UpdateManifest();

		// The main level a new session starts on is the furthest one reached.
		SetSelected(CalcMaxLevelInfo());

		bool bFirstRun = !LocalSaveData.getBool(INTRO_PLAYED_KEY, false);
		if (bFirstRun && !string.IsNullOrEmpty(m_IntroCutscene))
		{
			ChangeState(eStates.intro, eStates.map);
		}
		else
		{
			ChangeState(eStates.map, eStates.map);
		}
	}

	void OnDestroy()
	{
		if (Get == this)
		{
			Get = null;
			if (m_EventBank != null)
			{
				m_EventBank.RemoveAll();
			}
		}
	}

	void Update()
	{
		if (Get != this || m_bChanging)
		{
			return;
		}

		// New asset bundles: screens that show them are rebuilt the next time they are idle.
		if (ReloadRequested && (gameState == eStates.map || gameState == eStates.gameevent))
		{
			ReloadRequested = false;
			ChangeState(gameState, eStates.map);
		}
	}

	private void BuildPools()
	{
		headPool = new HeadPool(m_PFBaseHead, tBodiesAndHeads);
		bodyPool = new BodyPool();
		bodyPool.Build(CalcMaxLevelInfo().levelIndex);
		HeadRebuildRequested = false;
	}

	private LevelInfo CalcMaxLevelInfo()
	{
		ProgressTracking.Level maxLevel = progressTracking != null ? progressTracking.maxLevel : null;
		if (maxLevel != null && maxLevel.levelInfo != null)
		{
			return LevelInfo.GetLevelInfo(maxLevel.levelInfo.levelIndex);
		}
		return LevelInfo.GetLevelInfo(0);
	}

	public void SetSelected(LevelInfo levelInfo)
	{
		selected = levelInfo;
	}

	/// <summary>
	/// Starts the selected level; a context carries a level from elsewhere (event maps, shared
	/// puzzles), null plays the selected main-game level. The level's intro cutscenes come first.
	/// </summary>
	public void RequestPuzzleState(PuzzleContext context)
	{
		puzzleContext = context;
		eStates eNext = eStates.puzzle;
		if (context == null && selected != null && !selected.isQuest)
		{
			LevelCutscenes cutscenes = LevelCutscenes.Get;
			if (cutscenes != null && cutscenes.EnqueueLevelCutscene(selected.levelSetIndex, selected.levelIndexWithinSet, eLevelCutsceneType.Intro) != null)
			{
				eNext = eStates.intro_cutscene;
			}
		}
		ZEventSystem.Raise(new GameRequestStateEvent(eNext, CalcReturnState()));
	}

	/// <summary>
	/// Where the game goes once a puzzle round is over: the cutscenes queued for the end of the
	/// level, then the map the level was picked on.
	/// </summary>
	public eStates CalcPostPuzzleState()
	{
		LevelCutscenes cutscenes = LevelCutscenes.Get;
		if (cutscenes != null && cutscenes.HasQueuedCutscene())
		{
			return eStates.outro_cutscene;
		}
		return CalcReturnState();
	}

	private eStates CalcReturnState()
	{
		if (puzzleContext != null && puzzleContext.activeEvent != null)
		{
			return eStates.gameevent;
		}
		return eStates.map;
	}

	/// <summary>
	/// Moves on from the current state: a state whose object has a StageSet goes where it says,
	/// a puzzle goes to its post-puzzle state, anything else back to the map.
	/// </summary>
	public void Next()
	{
		StageSet stageSet = m_StateObject != null ? m_StateObject.GetComponentInChildren<StageSet>() : null;
		if (stageSet != null)
		{
			stageSet.Next();
			return;
		}

		eStates eNext = eStates.map;
		switch (gameState)
		{
			case eStates.puzzle:
				eNext = CalcPostPuzzleState();
				break;
			case eStates.intro_cutscene:
				eNext = eStates.puzzle;
				break;
			case eStates.outro_cutscene:
				eNext = CalcReturnState();
				break;
		}
		ZEventSystem.Raise(new GameRequestStateEvent(eNext, eStates.map));
	}

	public PuzzleLevel.CollectibleRequirement.CTypes GetActiveCollectibleType()
	{
		if (puzzleContext != null && puzzleContext.activeCustomLevelInfo != null)
		{
			return puzzleContext.activeCustomLevelInfo.type;
		}
		return selected.puzzleLevel.m_CollectibleInfo.m_Type;
	}

	public int GetChapterFirstLevelIndex(int nChapter)
	{
		return puzzleLevelGame.GetChapterFirstLevelIndex(nChapter);
	}

	/// <summary>
	/// The stars earned on every level of the chapter that holds this level.
	/// </summary>
	public int GetChapterStarCount(int nLevelIndex)
	{
		int nChapter = puzzleLevelGame.getLevelSetIndex(nLevelIndex);
		int nFirst = puzzleLevelGame.GetChapterFirstLevelIndex(nChapter);
		int nCount = puzzleLevelGame.m_Chapters[nChapter].m_PuzzleCount;
		int nStars = 0;
		for (int i = nFirst; i < nFirst + nCount; i++)
		{
			ProgressTracking.Level level = progressTracking.GetLevel(i);
			if (level != null)
			{
				nStars += level.progress.stars;
			}
		}
		return nStars;
	}

	private void OnPuzzleRoundOverEvent(PuzzleRoundOverEvent e)
	{
		puzzleRoundInProgress = false;

		// A main-game level's result: a pass records its stars and score (which opens the next
		// level) and queues its end-of-level cutscenes, which CalcPostPuzzleState then plays before
		// the map; a failure costs a life.
		if (puzzleContext == null && selected != null && !selected.isQuest && e.puzzle != null)
		{
			PuzzleProgressEvent progress = e.puzzle.progressEvent;
			Debug.Log("Game: level " + selected.level + (progress.goalAchieved ? " passed with " + Mathf.Max(1, progress.stars) + " stars, score " : " failed, score ") + progress.score + ", " + (e.puzzle.puzzleLevelData.isTimed ? e.puzzle.timerEvent.timePlayed + " of " + e.puzzle.timerEvent.timeLimit + " seconds" : e.puzzle.movesEvent.movesMade + " of " + (e.puzzle.movesEvent.movesMade + e.puzzle.movesEvent.movesLeft) + " moves"));
			if (progress.goalAchieved)
			{
				progressTracking.RecordResult(selected.levelIndex, Mathf.Max(1, progress.stars), progress.score);
				LevelCutscenes cutscenes = LevelCutscenes.Get;
				if (cutscenes != null)
				{
					cutscenes.EnqueueLevelCutscene(selected.levelSetIndex, selected.levelIndexWithinSet, eLevelCutsceneType.Outro);
				}
			}
			else
			{
				progressTracking.life.LostLife("FailLevel");
				// A retried level starts again at once: no help is offered over its new round.
				if (!e.puzzle.isRetried)
				{
					OfferHelpRequest();
				}
			}
		}
		// A friend's shared level: a loss costs a life, a win sends the friend its completion.
		PuzzleSharingManager sharing = PuzzleSharingManager.get;
		if (puzzleContext != null && puzzleContext.puzzleSharing && sharing != null && e.puzzle != null)
		{
			Debug.Log("Game: friend's level " + sharing.currentLevel + (e.puzzle.progressEvent.goalAchieved ? " passed, score " : " failed, score ") + e.puzzle.progressEvent.score);
			sharing.RoundOver(e, puzzleContext.activeCustomLevelInfo);
			sharing.SendSuccess(e.puzzle, puzzleContext.activeCustomLevelInfo);
		}
		if (e.puzzle != null)
		{
			StartCoroutine(crAfterRoundOver(e.puzzle));
		}
	}

	/// <summary>
	/// After a lost level the request-help popup offers to ask friends for help with it, when puzzle
	/// sharing allows help now.
	/// </summary>
	private void OfferHelpRequest()
	{
		PuzzleSharingManager sharing = PuzzleSharingManager.get;
		if (sharing != null && sharing.AllowHelp() && sharing.GetHelpUnlockTime() <= DateTime.Now)
		{
			PuzzleSharingManager.ShowPopup(Resources.Load(sharing.m_config.requestHelpPopup) as GameObject);
		}
	}

	/// <summary>
	/// A round-over screen with a StageSet moves on when the player is done with it; with none the
	/// game moves on by itself once the result has shown.
	/// </summary>
	private IEnumerator crAfterRoundOver(Puzzle puzzle)
	{
		yield return new WaitForSeconds(m_RoundOverWait);
		if (puzzle != null && gameState == eStates.puzzle && !m_bChanging && puzzle.GetComponentInChildren<StageSet>() == null)
		{
			Next();
		}
	}

	private void OnGameRequestStateEvent(GameRequestStateEvent e)
	{
		ChangeState(e.requestState, e.fallback);
	}

	private void ChangeState(eStates eRequest, eStates eFallback)
	{
		queuedState = eRequest;
		StartCoroutine(crChangeState(eRequest, eFallback));
	}

	/// <summary>
	/// Works out which state a request ends in and the prefab that state shows. Cutscene requests
	/// with nothing queued pass on to the state that follows them.
	/// </summary>
	private eStates ResolveState(eStates eRequest, eStates eFallback, out string sResource)
	{
		sResource = null;
		for (int guard = 0; guard < 32; guard++)
		{
			switch (eRequest)
			{
				case eStates.intro:
					sResource = m_IntroCutscene;
					break;
				case eStates.intro_cutscene:
				case eStates.outro_cutscene:
				case eStates.queued_cutscene:
				{
					LevelCutscenes cutscenes = LevelCutscenes.Get;
					sResource = cutscenes != null ? cutscenes.GetQueuedCutsceneResource() : null;
					if (string.IsNullOrEmpty(sResource))
					{
						eRequest = eRequest == eStates.intro_cutscene ? eStates.puzzle
							: eRequest == eStates.outro_cutscene ? CalcReturnState()
							: eFallback;
						continue;
					}
					if (!Prefabber.IsAssetAvailable(sResource))
					{
						// A cutscene that can't be loaded is dropped from the queue, so the ones
						// after it (or the state after them) still come.
						Debug.LogWarning("Game: cutscene \"" + sResource + "\" can't be loaded; skipped.");
						cutscenes.CutscenePlaying();
						continue;
					}
					break;
				}
				case eStates.none:
					return eStates.none;
				default:
					sResource = GetStateResource(eRequest);
					break;
			}

			if (eRequest == eStates.puzzle && selected == null && (puzzleContext == null || puzzleContext.activeCustomLevelInfo == null))
			{
				Debug.LogWarning("Game: puzzle requested with no level selected.");
				sResource = null;
			}

			if (!string.IsNullOrEmpty(sResource) && Prefabber.IsAssetAvailable(sResource))
			{
				return eRequest;
			}

			if (eRequest == eFallback || eRequest == eStates.map)
			{
				Debug.LogWarning("Game: state " + eRequest + " has no prefab \"" + sResource + "\".");
				return eRequest;
			}
			Debug.LogWarning("Game: state " + eRequest + " can't be shown; going to " + eFallback + ".");
			eRequest = eFallback;
		}
		return eStates.map;
	}

	private string GetStateResource(eStates eState)
	{
		foreach (StateInfo info in m_States)
		{
			if (info.m_State == eState)
			{
				return info.m_Resource;
			}
		}
		return null;
	}

	private IEnumerator crChangeState(eStates eRequest, eStates eFallback)
	{
		// One change at a time: a request made while changing waits for it.
		while (m_bChanging)
		{
			yield return null;
		}
		m_bChanging = true;

		string sResource;
		eStates eNext = ResolveState(eRequest, eFallback, out sResource);
		eStates eEnding = gameState;
		queuedState = eNext;
		Debug.Log("Game: " + eEnding + " -> " + eNext + (eNext == eStates.puzzle && puzzleContext == null && selected != null ? " (level " + selected.level + ")" : ""));

		ZEventSystem.Raise(new GameStateBeginTransition(eEnding, eNext));
		ZEventSystem.Raise(new GameStateEndingEvent(eEnding, eNext));

		if (m_StateObject != null)
		{
			Destroy(m_StateObject);
			m_StateObject = null;
		}
		if (eEnding == eStates.puzzle)
		{
			puzzleRoundInProgress = false;
		}
		// The destroyed state's objects go at the end of this frame; the next one is built after.
		yield return null;

		gameState = eNext;
		if (eNext == eStates.intro)
		{
			// Played once the intro has begun, not when it was asked for and can't be shown.
			LocalSaveData.setBool(INTRO_PLAYED_KEY, true);
		}

		if (HeadRebuildRequested)
		{
			BuildPools();
		}

		switch (eNext)
		{
			case eStates.map:
				// The main map plays main-game levels.
				puzzleContext = null;
				break;
			case eStates.puzzle:
				puzzleRoundInProgress = true;
				break;
			case eStates.intro:
			case eStates.intro_cutscene:
			case eStates.outro_cutscene:
			case eStates.queued_cutscene:
				m_pCurrentCutsceneAnimInfo = new CutsceneAnimInfo();
				break;
		}

		GameObject pfState = string.IsNullOrEmpty(sResource) ? null : Prefabber.LoadGameObject(sResource);
		if (pfState != null)
		{
			// The state keeps its prefab's layers, so a part on the UI layer (the map's HUD) is drawn by the UI camera.
			m_StateObject = Prefabber.Build(pfState, m_StateParent, true, false);
			m_StateObject.name = pfState.name;
		}

		queuedState = eStates.none;
		m_bChanging = false;
		ZEventSystem.Raise(new GameStateEvent(eNext));
	}
}
