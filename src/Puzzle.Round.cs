using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

// The round: Puzzle's start and end, the board's layout and lookups, input, hits, breaking, fill
// and the end-of-round check. The match-three steps are in Puzzle.cs and Puzzle.MovesAndFill.cs.
public partial class Puzzle
{
	public class HitInfo
	{
		static int ms_nNextHitID = 0;

		public static int CreateHitID()
		{
			return ++ms_nNextHitID;
		}

		// nHitID 0 takes a new hit id.
		public HitInfo(int nHitID, PuzzlePieceMod ppmFrom, float fDelay, bool bForceHit, bool bFromSpecial, bool bSpreadFrosting, bool bScore, int nScoreSetID)
		{
			m_nHitID = nHitID != 0 ? nHitID : CreateHitID();
			m_ppmFrom = ppmFrom;
			m_fDelay = fDelay;
			m_bForceHit = bForceHit;
			m_bFromSpecial = bFromSpecial;
			m_bSpreadFrosting = bSpreadFrosting;
			m_bScore = bScore;
			m_nScoreSetID = nScoreSetID;
		}

		public int m_nHitID;
		public PuzzlePieceMod m_ppmFrom;
		public float m_fDelay;
		public bool m_bForceHit;
		public bool m_bFromSpecial;
		public bool m_bSpreadFrosting;
		public bool m_bScore;
		public int m_nScoreSetID;
		public bool m_bFromUserMatch;
		public BoardSpot m_bsMergeFrom;
	}

	public struct STouchInfo
	{
		public STouchInfo(bool bValidPiece, bool bFirst, bool bValidMove, bool bMergeMove)
		{
			m_bValidPiece = bValidPiece;
			m_bFirst = bFirst;
			m_bValidMove = bValidMove;
			m_bMergeMove = bMergeMove;
		}

		public bool m_bValidPiece;
		public bool m_bFirst;
		public bool m_bValidMove;
		public bool m_bMergeMove;
	}

	// Resource paths of the round's UI.
	[Serializable]
	public class ui
	{
		public string m_puzzleHints = "Puzzle/PuzzleHints";
		public string m_RoundOver = "Puzzle/UIRoundOver";
	}

	// The pieces the player has picked for the move being made.
	public class SelectedList
	{
		List<PuzzlePiece> m_Pieces = new List<PuzzlePiece>(2);

		public PuzzlePiece first { get { return m_Pieces.Count > 0 ? m_Pieces[0] : null; } }
		public PuzzlePiece last { get { return m_Pieces.Count > 0 ? m_Pieces[m_Pieces.Count - 1] : null; } }
		public int Count { get { return m_Pieces.Count; } }
		public Vector2 startTouchPos { get; set; }
		public bool isValidMove { get; set; }
		// A pair of neighbours: a swap to try, valid or not.
		public bool qualifyingChain { get { return m_Pieces.Count >= 2; } }

		public void Add(PuzzlePiece pp)
		{
			if (pp == null || m_Pieces.Contains(pp))
			{
				return;
			}
			m_Pieces.Add(pp);
			pp.SendMessage("PieceSelected", true, SendMessageOptions.DontRequireReceiver);
		}

		public void Clear()
		{
			foreach (PuzzlePiece pp in m_Pieces)
			{
				if (pp != null)
				{
					pp.SendMessage("PieceSelected", false, SendMessageOptions.DontRequireReceiver);
				}
			}
			m_Pieces.Clear();
			isValidMove = false;
		}

		// The move goes ahead: the pieces show it.
		public void Activate()
		{
			foreach (PuzzlePiece pp in m_Pieces)
			{
				if (pp != null)
				{
					pp.SendMessage("PieceTriggered", SendMessageOptions.DontRequireReceiver);
				}
			}
		}

		public void CompleteAndClear()
		{
			Clear();
		}
	}

	// How much help a level gives a player who keeps failing it: one level per failure in a
	// row, up to m_MaxLevel, and none for levels whose assistance style is "None".
	public class PuzzleAssistance
	{
		public const int MAX_LEVEL = 3;

		public PuzzleAssistance(PuzzleLevel level)
		{
			key = "PuzzleFails_" + level.name;
			int nFails = PlayerPrefs.GetInt(key, 0);
			assistanceLevel = level.m_AssistanceStyle == "None" ? 0 : Mathf.Clamp(nFails, 0, MAX_LEVEL);
		}

		public string key { get; private set; }
		public int assistanceLevel { get; private set; }

		public void RoundOver(bool bPassed)
		{
			PlayerPrefs.SetInt(key, bPassed ? 0 : PlayerPrefs.GetInt(key, 0) + 1);
			PlayerPrefs.Save();
		}
	}

	public static Puzzle get { get; private set; }

	// The level to play; when not set, the level Game has selected.
	public PuzzleLevel m_Level = null;
	public PuzzleLevelGameRes m_PuzzleLevelGameRes = null;
	// Rows on screen at a time; 0 shows the whole board.
	public int m_ViewRows = 0;
	public Vector3 m_PieceSpacing = new Vector3(1f, -1f, 0f);
	public float m_HoldTime = 0.6f;
	public float m_SwipeThreshold = 0.4f;	// in piece sizes
	public float m_RoundOverDelay = 0.5f;

	public int rows { get; private set; }
	public int cols { get; private set; }
	public List<BoardSpot> board { get; set; }
	public List<BoardCell> boardCells { get; set; }
	public BoardSpot bsLastTouched { get; set; }
	public Vector3 vOffset { get; private set; }
	public List<BoardSpot> m_pBlockedBoardSpots = new List<BoardSpot>();
	public List<PuzzlePiece> allPieces { get; private set; }
	public IEnumerable<PuzzlePiece> inViewPieces
	{
		get
		{
			foreach (PuzzlePiece pp in allPieces.ToArray())
			{
				if (pp != null && pp.boardSpot != null && puzzleView.IsInView(pp.coordinates))
				{
					yield return pp;
				}
			}
		}
	}

	public PuzzleLevelData puzzleLevelData { get; private set; }
	public PuzzleView puzzleView { get; private set; }
	public PuzzleAssistance puzzleAssistance { get; private set; }
	public SelectedList selectedList { get; private set; }
	public PuzzleProgressEvent progressEvent { get; private set; }
	public PuzzleMovesEvent movesEvent { get; private set; }
	public PuzzleTimerEvent timerEvent { get; private set; }
	public PuzzleMoveCompleteEvent moveCompleteEvent { get; set; }

	public bool freeChaining { get; set; }
	public bool roundSuspended { get; private set; }
	public bool roundStarted { get; private set; }
	public bool isRoundOver { get; private set; }
	public bool isFTUE { get; private set; }
	public GameObject activeFTUE { get { return m_UIFTUE; } }
	public bool isPostRound { get; private set; }
	public int destructionRound { get; set; }
	public double puzzleTime { get; private set; }
	public bool fillPauseAll { get { return m_hsFillPauseAll.isHeld; } }
	public bool boardEntryActive { get; private set; }
	public float fPuzzleScale { get; private set; }
	public Vector3 vPuzzleWorld { get { return transform.position; } }
	public Transform tPuzzleViewParent { get { return transform; } }

	public bool anyMoving
	{
		get
		{
			foreach (PuzzlePiece pp in allPieces)
			{
				if (pp != null && (pp.IsMoving || pp.IsAnimatingTo))
				{
					return true;
				}
			}
			return false;
		}
	}

	// Pieces still falling into their board spots.
	public bool anyMovingBS
	{
		get
		{
			foreach (PuzzlePiece pp in allPieces)
			{
				if (pp != null && pp.IsMoving)
				{
					return true;
				}
			}
			return false;
		}
	}

	List<PuzzlePiece> m_BrokenPieces = new List<PuzzlePiece>(64);
	bool m_bInputDown;
	bool m_bSwipeSent;
	bool m_bHoldSent;
	float m_fInputDownTime;
	Vector2 m_vInputDownPos;

	#region Unity

	void Awake()
	{
		get = this;
		allPieces = new List<PuzzlePiece>(128);
		board = new List<BoardSpot>();
		boardCells = new List<BoardCell>();
		m_InputQueue = new Queue<Vector2>();
		m_HoldInput = new HoldSystem();
		m_holdSelectEffectInstance = new PieceEffect.Instance();
		m_GameHold = Guid.NewGuid();
		m_ModalHold = Guid.NewGuid();
		selectedList = new SelectedList();
		if (hintManager == null)
		{
			hintManager = new PuzzleHintManager();
		}
		m_cam = Camera.main;
		if (m_ScoreHandler == null)
		{
			m_ScoreHandler = GetComponentInChildren<PuzzleScoreHandler>();
			if (m_ScoreHandler == null)
			{
				m_ScoreHandler = gameObject.AddComponent<PuzzleScoreHandler>();
			}
		}
		if (m_ObjectManagerObjects == null)
		{
			m_ObjectManagerObjects = transform;
		}
		m_EventBank = new ZEventBank(
			ZEventBank.Listener<InputStartEvent>(OnInputStartEvent),
			ZEventBank.Listener<InputStopEvent>(OnInputStopEvent),
			ZEventBank.Listener<InputGestureEvent>(OnInputGestureEvent)
			);
	}

	void Start()
	{
		StartCoroutine(crStartRound());
	}

	void OnDestroy()
	{
		if (m_EventBank != null)
		{
			m_EventBank.RemoveAll();
		}
		if (roundStarted)
		{
			MatchThree_Deinit();
		}
		if (get == this)
		{
			get = null;
			ZEventSystem.Raise(new PuzzleDestroyedEvent());
		}
	}

	void Update()
	{
		if (!roundStarted)
		{
			return;
		}
		// The back key closes the pause menu without the HUD: its going resumes the round.
		if (m_bPaused && m_PauseMenuDialog == null)
		{
			SetPauseMenu(null);
		}
		if (!m_bPaused)
		{
			puzzleTime += Time.deltaTime;
		}

		if (m_bInputDown)
		{
			if (!Input.GetMouseButton(0))
			{
				m_bInputDown = false;
			}
			else
			{
				UpdateHeldInput(Input.mousePosition);
			}
		}
	}

	#endregion

	#region Round start and end

	PuzzleLevel LoadSelectedLevel()
	{
		PuzzleContext pc = Game.Get.puzzleContext;
		if (pc != null && pc.activeCustomLevelInfo != null)
		{
			return CustomLevelProgression.LoadPuzzle(pc.activeCustomLevelInfo);
		}
		return Prefabber.Load<PuzzleLevel>(Game.Get.puzzleLevelGame.CalcPuzzleLevelPath(Game.Get.selected.levelIndex));
	}

	IEnumerator crStartRound()
	{
		PuzzleLevel level = m_Level != null ? m_Level : LoadSelectedLevel();
		puzzleLevelGameRes = m_PuzzleLevelGameRes;

		if (GameObjectPools.get == null && m_gameObjectManager != null)
		{
			GameObjectPools.get = m_gameObjectManager;
			m_gameObjectManager.Setup(m_ObjectManagerObjects);
		}
		// The round's data is there in the frame the puzzle starts: the restaurant's Start reads it.
		puzzleLevelData = new PuzzleLevelData(level, puzzleLevelGameRes);
		if (ObjectiveResManager.instance != null)
		{
			yield return StartCoroutine(ObjectiveResManager.instance.crLoadRequiredObjectiveRes(level));
			ObjectiveResManager.instance.TrySetupObjectPoolsForAllLoaded();
		}

		rows = puzzleLevelData.rows;
		cols = puzzleLevelData.columns;
		puzzleLevelData.BuildMapPieceSetData();
		puzzleView = new PuzzleView(this, m_ViewRows);
		puzzleAssistance = new PuzzleAssistance(level);
		if (m_cam == null)
		{
			// The state's camera may wake after the board.
			m_cam = Camera.main;
		}
		CalcLayout();

		movesEvent = new PuzzleMovesEvent(level.m_Moves);
		// A custom level (events, shared puzzles) is passed at its own first star, not the selected
		// main level's.
		int nScoreGoal = puzzleLevelData.scoreGoal;
		PuzzleContext pc = Game.Get.puzzleContext;
		if (pc != null && pc.activeCustomLevelInfo != null && level.m_StarScores.Count > 0)
		{
			nScoreGoal = level.m_StarScores[0];
		}
		progressEvent = new PuzzleProgressEvent(nScoreGoal, level.m_StarScores);
		timerEvent = new PuzzleTimerEvent(level);
		isFTUE = level.m_FTUESteps.Count > 0;

		MatchThree_Init();
		MatchThree_SetupBoard();
		MatchThree_SetupBoardPostRound();
		RebuildPotentialMoves();
		BuildAllPotentialMoves();
		// The opening board's mystery boxes start spinning, as the fill's pending step starts those it drops.
		yield return StartCoroutine(MatchThree_crProcessPendingPieces());

		roundStarted = true;
		ZEventSystem.Raise(new PuzzlePresentationEvent(PuzzlePresentationEvent.types.IntroBoardSetup, true));
		ZEventSystem.Raise(movesEvent);
		ZEventSystem.Raise(progressEvent);
		ZEventSystem.Raise(new PuzzlePresentationEvent(PuzzlePresentationEvent.types.IntroComplete, true));

		StartCoroutine(MatchThree_crPieceSelector());
		if (isFTUE)
		{
			yield return StartCoroutine(crFTUE(level.m_FTUESteps));
		}
		ZEventSystem.Raise(new PuzzlePresentationEvent(PuzzlePresentationEvent.types.IntroFTUEComplete, true));
		ZEventSystem.Raise(new PuzzlePresentationEvent(PuzzlePresentationEvent.types.Starting, true));
		hintManager.EnableHintStart(true);
		hintManager.EnableOrderReminderStart(true);

		if (puzzleLevelData.isTimed)
		{
			StartCoroutine(crTimer());
		}
	}

	IEnumerator crTimer()
	{
		while (!isRoundOver)
		{
			yield return new WaitForSeconds(1f);
			if (!roundSuspended && !m_bFinishingMove)
			{
				timerEvent.IncTimePlayed();
				if (timerEvent.timedOut && !m_bFinishingMove && !isCascading)
				{
					CheckRoundOver();
				}
			}
		}
	}

	// Fits the board between the puzzle area's top and bottom (as parts of the screen) and
	// centres it.
	void CalcLayout()
	{
		vOffset = new Vector3(-(cols - 1) * 0.5f * m_PieceSpacing.x, -(rows - 1) * 0.5f * m_PieceSpacing.y, 0f);
		m_fPieceDepth = puzzleZ - 1f;
		m_fParticleDepth = puzzleZ - 2f;
		fPuzzleScale = 1f;
		if (m_cam == null || !m_cam.orthographic)
		{
			return;
		}
		float fHeight = m_cam.orthographicSize * 2f;
		float fWidth = fHeight * m_cam.aspect;
		float fAreaHeight = fHeight * (puzzleAreaTopByPercentage - puzzleAreaBottomByPercentage);
		float fAreaWidth = fWidth * (1f - 2f * puzzleMargin);
		int nViewRows = puzzleView.crViewSize.rows;
		fPuzzleScale = Mathf.Min(fAreaHeight / (nViewRows * Mathf.Abs(m_PieceSpacing.y)), fAreaWidth / (cols * Mathf.Abs(m_PieceSpacing.x)));
		float fCentreY = m_cam.transform.position.y - fHeight * 0.5f + fHeight * (puzzleAreaTopByPercentage + puzzleAreaBottomByPercentage) * 0.5f;
		transform.localScale = Vector3.one * fPuzzleScale;
		transform.position = new Vector3(m_cam.transform.position.x, fCentreY, puzzleZ);
	}

	// The round is over when its goal is met (passed) or when it runs out of moves or time
	// (failed); the round is then suspended and the result raised.
	public void CheckRoundOver()
	{
		if (isRoundOver || !roundStarted)
		{
			return;
		}
		bool bGoal = IsGoalMet();
		bool bOutOfMoves = puzzleLevelData.isTimed ? timerEvent.timedOut : movesEvent.movesLeft <= 0;
		if (!bGoal && !bOutOfMoves && !progressEvent.quitFail)
		{
			if (!puzzleLevelData.isTimed && movesEvent.movesLeft <= 3 && movesEvent.movesLeft > 0)
			{
				ZEventSystem.Raise(new PuzzlePresentationEvent(PuzzlePresentationEvent.types.RoundOverLastCall, movesEvent.movesLeft == 1));
			}
			return;
		}
		StartCoroutine(crRoundOver(bGoal));
	}

	// The goal of the level: its collectible's requirement collected, or, with no collectible,
	// the score goal reached.
	public bool IsGoalMet()
	{
		PuzzleLevel.CollectibleRequirement.CTypes eType = puzzleLevelData.collectibleType;
		if (eType == PuzzleLevel.CollectibleRequirement.CTypes.None)
		{
			// A level info without a score goal leaves the first star score as the goal.
			int nGoal = progressEvent.scoreGoal;
			if (nGoal <= 0 && puzzleLevelData.puzzleLevel.m_StarScores.Count > 0)
			{
				nGoal = puzzleLevelData.puzzleLevel.m_StarScores[0];
			}
			return progressEvent.score >= Mathf.Max(1, nGoal);
		}
		Collectible c = puzzleLevelData.collectibleManager.collectible;
		return c != null && c.complete;
	}

	IEnumerator crRoundOver(bool bPassed)
	{
		isRoundOver = true;
		++m_DisablePauseMenu;
		roundSuspended = true;
		HoldInput(m_GameHold);
		hintManager.ClearAndDisableHints();
		selectedList.Clear();
		if (bPassed)
		{
			// A passed round turns each move left into points before its result is recorded.
			int nMovesLeft = puzzleLevelData.isTimed ? 0 : movesEvent.movesLeft;
			if (nMovesLeft > 0)
			{
				int nScoreID = m_ScoreHandler.getID();
				m_ScoreHandler.addScore(nMovesLeft * ScoreRes.Get.m_MovesLeftReward, nScoreID);
				m_ScoreHandler.flushScore(nScoreID, transform.position);
			}
			ZEventSystem.Raise(new PuzzlePresentationEvent(PuzzlePresentationEvent.types.MovesLeftRewardSpawnComplete, true));
			progressEvent.GoalAchieved();
		}
		else
		{
			progressEvent.Failed();
		}
		puzzleAssistance.RoundOver(bPassed);
		ZEventSystem.Raise(new PuzzlePresentationEvent(bPassed ? PuzzlePresentationEvent.types.RoundOverGoalAchieved : PuzzlePresentationEvent.types.RoundOverGoalFailed, true));
		ZEventSystem.Raise(new ProgressRoundOverCalculated(bPassed, progressEvent.score, progressEvent.stars));
		if (m_RoundOverDelay > 0f)
		{
			yield return new WaitForSeconds(m_RoundOverDelay);
		}
		GameObject goRoundOver = string.IsNullOrEmpty(m_UI.m_RoundOver) ? null : Resources.Load(m_UI.m_RoundOver) as GameObject;
		if (goRoundOver != null)
		{
			m_UIRoundOver = Instantiate(goRoundOver, transform, false);
		}
		ZEventSystem.Raise(new PuzzleRoundOverEvent(this));
		// A retry plays the same level again, as the map would start it: only with a life left.
		if (bPauseRetry && !Game.Get.progressTracking.life.outOfLives)
		{
			Game.Get.RequestPuzzleState(Game.Get.puzzleContext);
		}
	}

	// The player gives up the round.
	public void QuitRound()
	{
		if (isRoundOver)
		{
			return;
		}
		progressEvent.QuitFail();
		StartCoroutine(crRoundOver(false));
	}

	// The pause screen's retry: the round is given up as by a quit, then started again.
	public void RetryRound()
	{
		bPauseRetry = !isRoundOver;
		QuitRound();
	}

	// The round was given up to be played again.
	public bool isRetried
	{
		get { return bPauseRetry; }
	}

	#endregion

	#region Input

	public Guid HoldInput()
	{
		return m_HoldInput.Hold();
	}

	public void HoldInput(Guid id)
	{
		m_HoldInput.Hold(id);
	}

	public void EnableInput(Guid id)
	{
		m_HoldInput.Release(id);
	}

	public bool inputHeld { get { return m_HoldInput.isHeld; } }

	// The pause menu opens once the round has started, and stays shut once it is over.
	public bool pauseMenuEnabled { get { return roundStarted && m_DisablePauseMenu == 0; } }

	// The pause menu is up (goPauseMenu) or gone (null). While it is up the board takes no input
	// and the round's clock stands still; the touches made on it were not the board's.
	public void SetPauseMenu(GameObject goPauseMenu)
	{
		bool bPaused = goPauseMenu != null;
		if (bPaused == m_bPaused)
		{
			return;
		}
		m_bPaused = bPaused;
		m_PauseMenuDialog = goPauseMenu;
		selectedList.Clear();
		m_InputQueue.Clear();
		if (bPaused)
		{
			HoldInput(m_ModalHold);
			timerEvent.Pause();
		}
		else
		{
			EnableInput(m_ModalHold);
			timerEvent.PauseResume();
		}
	}

	// A touch down on the screen: the selector turns it into a selection or a move.
	public void QueueInput(Vector2 vScreenPos)
	{
		if (m_InputQueue == null)
		{
			return;
		}
		m_InputQueue.Enqueue(vScreenPos);
		m_bInputDown = true;
		m_bSwipeSent = false;
		m_bHoldSent = false;
		m_fInputDownTime = Time.time;
		m_vInputDownPos = vScreenPos;
		hintManager.EnableHintStart(true);
	}

	void OnInputStartEvent(InputStartEvent e)
	{
		QueueInput(Input.mousePosition);
	}

	void OnInputStopEvent(InputStopEvent e)
	{
		m_bInputDown = false;
	}

	void OnInputGestureEvent(InputGestureEvent e)
	{
		int nGesture = (int)e.gesture;
		if (nGesture < m_GestureToDir.Length && m_GestureToDir[nGesture] != CRPair.eRelatives.notAdjacent && !m_bSwipeSent)
		{
			m_bSwipeSent = true;
			MatchThree_TrySwipeInDirection(m_GestureToDir[nGesture]);
		}
	}

	// A drag past the threshold from the first piece swipes towards its neighbour; a touch held
	// without moving replays the hold effect (and taps a tap-to-activate piece).
	void UpdateHeldInput(Vector2 vScreenPos)
	{
		if (m_bSwipeSent || m_cam == null)
		{
			return;
		}
		Vector2 vFrom = transform.InverseTransformPoint(m_cam.ScreenToWorldPoint(m_vInputDownPos));
		Vector2 vTo = transform.InverseTransformPoint(m_cam.ScreenToWorldPoint(vScreenPos));
		Vector2 vDelta = vTo - vFrom;
		float fThreshold = m_SwipeThreshold * Mathf.Abs(m_PieceSpacing.x);
		if (vDelta.magnitude >= fThreshold)
		{
			if (selectedList.first == null || m_bFinishingMove)
			{
				return;
			}
			m_bSwipeSent = true;
			CRPair.eRelatives eDir;
			if (Mathf.Abs(vDelta.x) > Mathf.Abs(vDelta.y))
			{
				eDir = vDelta.x > 0f ? CRPair.eRelatives.right : CRPair.eRelatives.left;
			}
			else
			{
				// Rows grow downwards, opposite to the local y axis when the spacing is negative.
				eDir = (vDelta.y * Mathf.Sign(m_PieceSpacing.y)) > 0f ? CRPair.eRelatives.bottom : CRPair.eRelatives.top;
			}
			MatchThree_TrySwipeInDirection(eDir);
		}
		else if (!m_bHoldSent && Time.time - m_fInputDownTime >= m_HoldTime)
		{
			m_bHoldSent = true;
			m_InputQueue.Enqueue(new Vector2(float.MinValue, 0f));
		}
	}

	// Steps of a first-time tutorial: each step shows for its delay; a match step lets the
	// player make one move, a tap-to-continue step waits for a touch.
	public IEnumerator crFTUE(List<PuzzleFTUESteps> steps)
	{
		if (steps == null || steps.Count == 0 || m_UIFTUE != null)
		{
			yield break;
		}
		m_UIFTUE = new GameObject("FTUE");
		m_UIFTUE.transform.SetParent(transform, false);
		ZEventSystem.Raise(new PuzzlePresentationEvent(PuzzlePresentationEvent.types.FTUEDialogOn, true));
		foreach (PuzzleFTUESteps step in steps)
		{
			if (step.m_Delay > 0f)
			{
				yield return new WaitForSeconds(step.m_Delay);
			}
			if (step.m_Step == PuzzleFTUESteps.eSteps.match3 || step.m_Step == PuzzleFTUESteps.eSteps.tapToActivate)
			{
				int nMoves = movesEvent.movesMade + movesEvent.taps;
				while (!isRoundOver && movesEvent.movesMade + movesEvent.taps == nMoves)
				{
					yield return null;
				}
				while (step.m_Match3WaitForMoveFinished && m_bFinishingMove)
				{
					yield return null;
				}
			}
			else if (step.m_TapToContinue)
			{
				Guid hold = HoldInput();
				bool bWasDown = Input.GetMouseButton(0);
				while (!isRoundOver && !(Input.GetMouseButtonDown(0) && !bWasDown))
				{
					bWasDown = false;
					yield return null;
				}
				m_InputQueue.Clear();
				EnableInput(hold);
			}
		}
		ZEventSystem.Raise(new PuzzlePresentationEvent(PuzzlePresentationEvent.types.FTUEDialogOff, true));
		Destroy(m_UIFTUE);
		m_UIFTUE = null;
	}

	#endregion

	#region Board lookups and layout

	public Vector3 CalcLocalPosition(CRPair cr)
	{
		return new Vector3(vOffset.x + cr.col * m_PieceSpacing.x, vOffset.y + cr.row * m_PieceSpacing.y, m_fPieceDepth);
	}

	public CRPair LocalPosToCR(Vector2 vLocal)
	{
		int nCol = Mathf.RoundToInt((vLocal.x - vOffset.x) / m_PieceSpacing.x);
		int nRow = Mathf.RoundToInt((vLocal.y - vOffset.y) / m_PieceSpacing.y);
		return new CRPair(nCol, nRow);
	}

	// The screen position of a coordinate, for input.
	public Vector2 CRToScreen(CRPair cr)
	{
		Vector3 vWorld = transform.TransformPoint(CalcLocalPosition(cr));
		return m_cam != null ? (Vector2)m_cam.WorldToScreenPoint(vWorld) : (Vector2)vWorld;
	}

	public bool OnBoard(CRPair cr)
	{
		return cr.row >= 0 && cr.col >= 0 && cr.row < rows && cr.col < cols;
	}

	public BoardSpot GetBoardSpot(CRPair cr)
	{
		if (board == null || !OnBoard(cr) || board.Count < rows * cols)
		{
			return null;
		}
		return board[cr.row * cols + cr.col];
	}

	public BoardSpot GetBoardSpotFast(CRPair cr)
	{
		return board[cr.row * cols + cr.col];
	}

	public BoardSpot GetBoardSpotFast(int nIndex)
	{
		return board[nIndex];
	}

	public PuzzlePiece GetPieceFast(CRPair cr)
	{
		return board[cr.row * cols + cr.col].puzzlePiece;
	}

	public BoardCell GetBoardCell(CRPair cr)
	{
		BoardSpot bs = GetBoardSpot(cr);
		return bs != null ? bs.boardCell : null;
	}

	// The cells of the block between two corners.
	public List<BoardCell> GetBoardCells(CRPair cr1, CRPair cr2)
	{
		List<BoardCell> list = new List<BoardCell>();
		foreach (CRPair cr in new CRBlock(new CRPair[] { cr1, cr2 }).cre)
		{
			list.Add(GetBoardCell(cr));
		}
		return list;
	}

	public float GetPieceDepth()
	{
		return m_fPieceDepth;
	}

	public bool IsBasicGem(PuzzlePiece pp)
	{
		return pp != null && pp.IsMatchingType && pp.m_MatchingPieceType != PuzzlePiece.eMatchingPieceType.none && !pp.IsSpecialPiece && !pp.IsDropper;
	}

	// A piece the level's goal collects.
	public bool IsGoalPiece(PuzzlePiece pp)
	{
		if (pp == null || puzzleLevelData == null)
		{
			return false;
		}
		if (pp.IsDropper)
		{
			return true;
		}
		Collectible c = puzzleLevelData.collectibleManager.collectible;
		return c != null && c.MatchesActiveCustomerOrder(pp) > 0;
	}

	public PuzzlePiece.eMatchingPieceType CalcMostCommonPieceType()
	{
		Dictionary<PuzzlePiece.eMatchingPieceType, int> counts = new Dictionary<PuzzlePiece.eMatchingPieceType, int>();
		PuzzlePiece.eMatchingPieceType eBest = PuzzlePiece.eMatchingPieceType.none;
		int nBest = 0;
		foreach (PuzzlePiece pp in allPieces)
		{
			if (!IsBasicGem(pp))
			{
				continue;
			}
			int n;
			counts.TryGetValue(pp.m_MatchingPieceType, out n);
			counts[pp.m_MatchingPieceType] = ++n;
			if (n > nBest)
			{
				nBest = n;
				eBest = pp.m_MatchingPieceType;
			}
		}
		return eBest;
	}

	public void RegisterPiece(PuzzlePiece pp)
	{
		if (!allPieces.Contains(pp))
		{
			allPieces.Add(pp);
		}
	}

	public void UnregisterPiece(PuzzlePiece pp)
	{
		allPieces.Remove(pp);
		m_BrokenPieces.Remove(pp);
	}

	// Each cell passes its pieces to the cell below; a column's top cell, and a cell under a
	// steel block, make new pieces.
	public void BuildBoardCellRelatives()
	{
		foreach (BoardCell bc in boardCells)
		{
			bc.ClearChildren();
			bc.ClearParents();
		}
		CRPair cr = CRPair.zero;
		for (cr.col = 0; cr.col < cols; ++cr.col)
		{
			for (cr.row = 0; cr.row < rows - 1; ++cr.row)
			{
				BoardSpot bs = GetBoardSpot(cr);
				BoardSpot bsBelow = GetBoardSpot(cr + CRPair.GetRelative(CRPair.eRelatives.bottom));
				bool bLinks = (!bs.offBoard || bs.boardCell.passThru) && !bs.steelBlocked;
				bool bLinksBelow = !bsBelow.offBoard || bsBelow.boardCell.passThru;
				if (bLinks && bLinksBelow)
				{
					bs.boardCell.AddChild(bsBelow.boardCell);
				}
			}
		}
		foreach (BoardCell bc in boardCells)
		{
			BoardSpot bs = bc.boardSpot;
			bool bHolds = !bs.offBoard && !bs.steelBlocked;
			SetFillPoint(bc, bHolds && bc.sourceParent == null);
		}
	}

	public void SetFillPoint(BoardCell bc, bool bFill)
	{
		bc.isFillPoint = bFill;
	}

	public void BuildTransports()
	{
		m_ConveyorBelts = new List<Transport>();
		m_Teleports = new List<Transport>();
		foreach (Transport t in puzzleLevelData.puzzleLevel.m_Transports)
		{
			if (t == null)
			{
				continue;
			}
			if (t.m_Type.ToString().StartsWith("Teleport"))
			{
				m_Teleports.Add(t);
			}
			else
			{
				m_ConveyorBelts.Add(t);
			}
			t.Build(this);
		}
	}

	#endregion

	#region Pieces

	public PuzzlePiece MakePiece(CRPair cr, BoardModsAndPiece bmp, float fZ, bool bFalling, bool bSetup)
	{
		BoardSpot bs = GetBoardSpot(cr);
		PuzzlePiece pp = MakePiece(bmp, false);
		if (pp == null || bs == null)
		{
			return pp;
		}
		bs.puzzlePiece = pp;
		Vector3 v = bs.localPosition;
		v.z = fZ;
		if (!bFalling)
		{
			pp.transform.localPosition = v;
		}
		pp.Setup(bmp, false, bFalling, true);
		if (!bSetup && bmp.pieceSetData != null)
		{
			PuzzleLevel.MatchBuilder mb = puzzleLevelData.GetMatchBuilder(m_eFillType);
			bool bAddOns = m_eFillType != PuzzleLevel.MatchBuilder.eTypes.fillNoSpecials && (mb == null || !mb.m_NoAddOns);
			if (bAddOns)
			{
				PuzzleLevelData.AddonTracker aot = puzzleLevelData.GetAddOn(bmp.puzzlePiece, bmp.pieceSetData);
				if (aot != null)
				{
					ApplyAddOn(pp, aot);
				}
			}
		}
		return pp;
	}

	// A piece built from the spot data, not yet on the board.
	public PuzzlePiece MakePiece(BoardModsAndPiece bmp, bool bActive)
	{
		PuzzlePiece ppPrefab = bmp != null ? bmp.puzzlePiece : null;
		if (ppPrefab == null)
		{
			return null;
		}
		GameObject go = Instantiate(ppPrefab.gameObject, transform, false);
		go.name = ppPrefab.gameObject.name;
		go.SetActive(bActive || true);
		PuzzlePiece pp = go.GetComponent<PuzzlePiece>();
		pp.prefab = ppPrefab.gameObject;
		return pp;
	}

	// Gives the piece the add-on mod the tracker hands out.
	public void ApplyAddOn(PuzzlePiece pp, PuzzleLevelData.AddonTracker aot)
	{
		PuzzlePieceMod ppm = aot.ppm;
		if (pp == null || ppm == null)
		{
			return;
		}
		pp.AttachSpecialPiece(ppm.gameObject);
		if (!string.IsNullOrEmpty(aot.wpm.m_Parameter))
		{
			pp.replaceOnDie = aot.wpm.m_Parameter;
		}
		pp.addOn = aot;
		aot.InUse(true);
		SpecialPiece sp = ppm != null ? pp.GetComponentInChildren<SpecialPiece>() : null;
		if (sp != null && ppm.m_Type == PuzzlePieceMod.eTypes.MysteryBox)
		{
			m_pPendingPieces.Add(sp);
		}
	}

	// Puts a new piece of the prefab on the spot in place of what was there.
	public PuzzlePiece ReplacePiece(BoardSpot bs, PuzzlePiece ppPrefab)
	{
		PuzzlePiece ppOld = bs.puzzlePiece;
		if (ppOld != null)
		{
			ppOld.m_DieMode = PuzzlePiece.eDieModes.silent;
			ppOld.Die(false);
		}
		BoardModsAndPiece bmp = new BoardModsAndPiece(new PuzzlePieceSet.WeightedPiece(ppPrefab), bs.bmp != null ? bs.bmp.pieceSetData : null);
		PuzzlePiece pp = MakePiece(bs.coordinates, bmp, GetPieceDepth(), false, true);
		ZEventSystem.Raise(new PuzzlePieceReplaced(pp));
		return pp;
	}

	// A piece with a replace-on-die (from a mystery box) leaves the chosen piece in its place.
	public void ReplaceOnDie(BoardSpot bs, PuzzlePiece ppDead)
	{
		PuzzlePiece pp = ReplacePiece(bs, ppDead.replaceOnDiePrefab);
		if (pp == null)
		{
			return;
		}
		pp.m_MatchingPieceType = ppDead.replaceOnDiePieceType;
		PuzzleLevelGameRes.SpecialPieceSettings s = puzzleLevelGameRes.m_SpecialPieceInfo.GetSettings(ppDead.replaceOnDiePieceMod);
		if (s != null && s.m_Prefab != null)
		{
			pp.AttachSpecialPiece(s.m_Prefab);
		}
	}

	// Turns the piece on bs into the special the match made, keeping its colour.
	PuzzlePiece CreateSpecialPiece(BoardSpot bs, PuzzlePieceMod.eTypes eType, int nScoreSetID)
	{
		PuzzlePiece pp = bs.puzzlePiece;
		PuzzleLevelGameRes.SpecialPieceSettings s = puzzleLevelGameRes.m_SpecialPieceInfo.GetSettings(eType);
		if (pp == null || s == null || s.m_Prefab == null)
		{
			return null;
		}
		GameObject go = pp.AttachSpecialPiece(s.m_Prefab);
		SpecialPiece sp = go != null ? go.GetComponent<SpecialPiece>() : null;
		if (sp != null)
		{
			sp.CreateFX();
		}
		pp.IsQueuedForHit = false;
		m_ScoreHandler.addScore(ScoreRes.Get.GetCreationPoints(eType), nScoreSetID, pp.transform.position);
		ZEventSystem.Raise(new CreateSpecialPieceEvent());
		return pp;
	}

	#endregion

	#region Hits

	public void HitBoardSpot(BoardSpot bs, HitInfo hitInfo)
	{
		if (bs == null || bs.offBoard || bs.steelBlocked)
		{
			return;
		}
		m_bSpotsHit = true;
		if (bs.m_Block > 0)
		{
			--bs.m_Block;
			m_ScoreHandler.addScore(ScoreRes.Get.m_ExtraPiece, hitInfo.m_nScoreSetID, transform.TransformPoint(bs.localPosition));
			if (bs.m_Block == 0)
			{
				MatchThree_RequestFill();
			}
			return;
		}
		if (hitInfo.m_bSpreadFrosting && !bs.frosted)
		{
			bs.frosted = true;
			m_ScoreHandler.addScore(ScoreRes.Get.m_FrostedSquare, hitInfo.m_nScoreSetID, transform.TransformPoint(bs.localPosition));
		}
		if (bs.m_Jelly > 0)
		{
			--bs.m_Jelly;
		}
		// On a build-path level each spot a hit clears is laid with path.
		if (followerManager != null)
		{
			bs.ForceAddPath();
		}
		if (bs.isOnCake)
		{
			bs.GetCake().Decorate(bs.coordinates);
		}
		if (bs.m_Case > 0)
		{
			--bs.m_Case;
			return;
		}
		HitPuzzlePiece(bs.puzzlePiece, hitInfo);
	}

	public void HitPuzzlePiece(PuzzlePiece pp, HitInfo hitInfo)
	{
		if (pp == null || pp.isDying || pp.IsQueuedForHit)
		{
			return;
		}
		PuzzlePieceMod ppm = pp.specialPieceLogicMod;
		SpecialPiece sp = ppm != null ? ppm.GetComponent<SpecialPiece>() : null;
		if (sp != null)
		{
			pp.IsQueuedForHit = true;
			m_bSpotsHit = true;
			StartCoroutine(crHitSpecialPiece(sp, pp, ppm, hitInfo));
			return;
		}
		// Droppers leave the board only through a basket.
		if (pp.IsDropper && !hitInfo.m_bForceHit)
		{
			return;
		}
		pp.IsQueuedForHit = true;
		if (hitInfo.m_bScore)
		{
			m_ScoreHandler.scorePiece(pp, hitInfo.m_nScoreSetID);
		}
		++movesEvent.piecesRemoved;
		m_BrokenPieces.Add(pp);
		m_bSpotsHit = true;
	}

	IEnumerator crHitSpecialPiece(SpecialPiece sp, PuzzlePiece pp, PuzzlePieceMod ppm, HitInfo hitInfo)
	{
		++m_nSpecialPieceActive;
		if (hitInfo.m_fDelay > 0f)
		{
			yield return new WaitForSeconds(hitInfo.m_fDelay);
		}
		yield return StartCoroutine(sp.crHit(pp.boardSpot != null ? pp.boardSpot : GetBoardSpot(pp.coordinates), pp, ppm, this, false, hitInfo));
		--m_nSpecialPieceActive;
		m_bSpotsHit = true;
	}

	// Hits every spot of the list: each piece gets the effect and breaks (a special goes off in
	// turn), then the list's score set is flushed.
	public IEnumerator ProcessDestructionList(int nHitID, PuzzlePieceMod.DestList destList, bool bFromUserMatch, bool bScore, PieceEffect effect)
	{
		++m_nCurrentBoardSpotFires;
		foreach (BoardSpot bs in destList.spots)
		{
			if (bs.puzzlePiece != null && effect != null)
			{
				effect.PlayPieceEffect(bs.puzzlePiece, null, null, null);
			}
			HitInfo hi = new HitInfo(nHitID, destList.mod, 0f, true, true, destList.frosted, bScore, destList.scoreSetID);
			hi.m_bFromUserMatch = bFromUserMatch;
			HitBoardSpot(bs, hi);
		}
		MatchThree_BreakPieces();
		m_ScoreHandler.flushScore(destList.scoreSetID);
		yield return null;
		--m_nCurrentBoardSpotFires;
	}

	public IEnumerator crWaitForBoardSpotHits()
	{
		do
		{
			yield return null;
		}
		while (m_nSpecialPieceActive > 0 || m_nCurrentBoardSpotFires > 0);
		MatchThree_BreakPieces();
	}

	#endregion

	#region Matches, breaking and fill

	// Finds the matches on the board as it stands and hits them; a match of four or more (or an
	// L, T or square) leaves a special piece where the swap made it. With nMaxBlockBreaks >= 0
	// at most that many matches are hit at once.
	void MatchThree_TryHitSpots(MatchThree.CSwapInfo swapInfo, int nMaxBlockBreaks)
	{
		if (m_pBoardAnalyzer == null)
		{
			return;
		}
		if (swapInfo != null)
		{
			m_nNumCascadeMatches = 0;
			puzzleLevelData.ResetTimedFillForMove();
		}
		m_pSimpleBoard.Fill(this);
		m_pBoardAnalyzer.CalcMatches(m_pTryHitSpotsMatchBlocks, m_pSimpleBoard, false);
		m_bMatchesDestected = m_pTryHitSpotsMatchBlocks.Count > 0;
		if (!m_bMatchesDestected)
		{
			// A piece still moving is left out of the check, so it tells nothing yet: the fill
			// runs another pass once the pieces have landed.
			m_bMatchesDestected = anyMoving;
			return;
		}
		if (swapInfo == null)
		{
			++m_nNumCascadeMatches;
		}
		int nSplash = splashBonusConfig != null ? splashBonusConfig.CalcBonus(m_nNumCascadeMatches) : 0;
		int nBlocks = 0;
		foreach (MatchThree.CBoardAnalyzer.CMatchBlock block in m_pTryHitSpotsMatchBlocks)
		{
			if (nMaxBlockBreaks >= 0 && nBlocks >= nMaxBlockBreaks)
			{
				break;
			}
			++nBlocks;
			HitMatchBlock(block, swapInfo, nSplash);
		}
		m_bSpotsHit = true;
	}

	void HitMatchBlock(MatchThree.CBoardAnalyzer.CMatchBlock block, MatchThree.CSwapInfo swapInfo, int nSplash)
	{
		int nScoreID = m_ScoreHandler.getID();
		List<BoardSpot> spots = block.ToList(this);
		bool bFrosted = spots.Any(s => s.frosted);

		PuzzlePieceMod.eTypes eCreate = puzzleLevelGameRes.m_SpecialPieceInfo.GetCreates(block.m_eMatchType);
		BoardSpot bsCreate = null;
		if (eCreate != PuzzlePieceMod.eTypes.invalid)
		{
			bsCreate = FindSpecialSpot(block, spots, swapInfo);
		}

		ZEventSystem.Raise(new PreDestroyBlockEvent(block.m_eMatchType, 0f));
		ZEventSystem.Raise(new DestroyBlockEvent(block, m_nNumCascadeMatches, false));

		HashSet<BoardSpot> adjacent = new HashSet<BoardSpot>();
		foreach (BoardSpot bs in spots)
		{
			foreach (BoardSpot bsAdj in bs.GetAdjacentDestroys())
			{
				if (!spots.Contains(bsAdj))
				{
					adjacent.Add(bsAdj);
				}
			}
			if (bs.puzzlePiece != null)
			{
				bs.puzzlePiece.splashBonus = nSplash;
			}
			HitInfo hi = new HitInfo(0, null, 0f, false, false, bFrosted, true, nScoreID);
			hi.m_bFromUserMatch = swapInfo != null;
			if (bs == bsCreate)
			{
				// The piece stays to become the special; only the spot takes the hit.
				if (bFrosted && !bs.frosted)
				{
					bs.frosted = true;
				}
				if (bs.m_Jelly > 0)
				{
					--bs.m_Jelly;
				}
				m_ScoreHandler.scorePiece(bs.puzzlePiece, nScoreID);
				continue;
			}
			HitBoardSpot(bs, hi);
		}
		foreach (BoardSpot bsAdj in adjacent)
		{
			HitBoardSpot(bsAdj, new HitInfo(0, null, 0f, true, false, false, true, nScoreID));
		}
		if (bsCreate != null)
		{
			CreateSpecialPiece(bsCreate, eCreate, nScoreID);
		}
		m_ScoreHandler.flushScore(nScoreID, transform.TransformPoint(m_pBoardAnalyzer.CalcMatchCenterPosition(swapInfo, block)));
	}

	// The spot a match's special piece appears on: the swapped spot in the match, else the
	// middle of the match; never a piece already special.
	BoardSpot FindSpecialSpot(MatchThree.CBoardAnalyzer.CMatchBlock block, List<BoardSpot> spots, MatchThree.CSwapInfo swapInfo)
	{
		List<BoardSpot> candidates = new List<BoardSpot>();
		if (swapInfo != null)
		{
			candidates.Add(GetBoardSpot(swapInfo.m_oSwapTo));
			candidates.Add(GetBoardSpot(swapInfo.m_oSwapFrom));
		}
		if (block.m_pSpan1 != null && block.m_eMatchType != MatchThree.EMatchType.Match_Square)
		{
			// An L or T makes its special where its two lines cross.
			foreach (BoardSpot bs in spots)
			{
				if (spots.Count(s => s == bs) > 1)
				{
					candidates.Add(bs);
				}
			}
		}
		candidates.Add(spots[spots.Count / 2]);
		candidates.AddRange(spots);
		foreach (BoardSpot bs in candidates)
		{
			if (bs != null && spots.Contains(bs) && bs.puzzlePiece != null && !bs.puzzlePiece.IsSpecialPiece && !bs.puzzlePiece.isDying)
			{
				return bs;
			}
		}
		return null;
	}

	// The pieces hit so far go.
	void MatchThree_BreakPieces()
	{
		if (m_BrokenPieces.Count == 0)
		{
			return;
		}
		foreach (PuzzlePiece pp in m_BrokenPieces.ToArray())
		{
			if (pp != null && !pp.isDying)
			{
				pp.Die(true);
			}
		}
		m_BrokenPieces.Clear();
		MatchThree_RequestFill();
	}

	IEnumerator MatchThree_crRemoveBrokenPieces()
	{
		if (m_BrokenPieces.Count > 0)
		{
			MatchThree_BreakPieces();
			m_bSpotsHit = true;
		}
		yield break;
	}

	bool IsFillTarget(BoardSpot bs)
	{
		return !bs.offBoard && bs.canHoldPiece && bs.boardCell.customFilled <= 0;
	}

	bool CanFall(BoardSpot bs)
	{
		PuzzlePiece pp = bs.puzzlePiece;
		return pp != null && !pp.isDying && !pp.IsQueuedForHit && !pp.IsInBoardEffect && !pp.IsAnimatingTo && !bs.locked && !bs.encased && !bs.isInIceBlock;
	}

	// Lets the pieces fall into the empty spots below them and makes new pieces at the fill
	// points for what is left, stacked above the board so they fall in.
	public void BuildFill()
	{
		if (board == null || board.Count == 0)
		{
			return;
		}
		float fZ = GetPieceDepth();
		bool bAvoidMatches = cascadeLimit != null && cascadeLimit.Reached(m_nNumCascadeMatches);
		PuzzleLevel.MatchBuilder mb = puzzleLevelData.GetMatchBuilder(m_eFillType);
		bAvoidMatches |= mb != null && mb.m_AvoidMatches && m_eFillType != PuzzleLevel.MatchBuilder.eTypes.fill;
		if (bAvoidMatches)
		{
			m_pSimpleBoard.Fill(this);
			m_pBoardAnalyzer.BuildInitialBoard(m_pSimpleBoard, true);
		}
		bool bAny = false;
		CRPair cr = CRPair.zero;
		for (cr.col = 0; cr.col < cols; ++cr.col)
		{
			int nSpawned = 0;
			for (cr.row = rows - 1; cr.row >= 0; --cr.row)
			{
				BoardSpot bs = GetBoardSpot(cr);
				if (!IsFillTarget(bs) || bs.puzzlePiece != null)
				{
					continue;
				}
				BoardCell bcTop = bs.boardCell;
				bool bStopped = false;
				bool bMoved = false;
				for (BoardCell bc = bs.boardCell.sourceParent; bc != null; bc = bc.sourceParent)
				{
					BoardSpot bsSrc = bc.boardSpot;
					if (bsSrc.puzzlePiece != null)
					{
						if (CanFall(bsSrc))
						{
							PuzzlePiece pp = bsSrc.puzzlePiece;
							bsSrc.puzzlePiece = null;
							bs.puzzlePiece = pp;
							pp.FallToSpot();
							bMoved = true;
						}
						else
						{
							bStopped = true;
						}
						break;
					}
					if (!IsFillTarget(bsSrc))
					{
						bStopped = true;
						break;
					}
					bcTop = bc;
				}
				if (bMoved)
				{
					bAny = true;
					continue;
				}
				if (bStopped || !bcTop.isFillPoint || bcTop.customFilled > 0)
				{
					continue;
				}
				PieceSetData psd = puzzleLevelData.GetPieceSetData(bs);
				if (psd == null)
				{
					continue;
				}
				PuzzlePiece ppPrefab = MatchThree_SelectPrefabForFill(cr, psd, m_pSimpleBoard, bAvoidMatches, false);
				if (ppPrefab == null)
				{
					continue;
				}
				BoardModsAndPiece bmp = new BoardModsAndPiece(psd.next, psd);
				bmp.puzzlePiece = ppPrefab;
				PuzzlePiece ppNew = MakePiece(cr, bmp, fZ, true, false);
				if (ppNew != null)
				{
					++nSpawned;
					CRPair crAbove = new CRPair(cr.col, bcTop.coordinates.row - nSpawned);
					ppNew.transform.localPosition = CalcLocalPosition(crAbove);
					bAny = true;
					if (bAvoidMatches)
					{
						m_pSimpleBoard.UpdateSpot(cr, this, false);
						m_pBoardAnalyzer.UpdateSpans(cr, m_pSimpleBoard);
					}
				}
			}
		}
		if (bAny)
		{
			m_pBoardAnalyzer.ClearPotentialMatches();
		}
	}

	// Picks the prefab for a new piece: weighted from the set, and, when asked, one that makes
	// no match where it lands if the set has one.
	PuzzlePiece MatchThree_SelectPrefabForFill(CRPair cr, PieceSetData psd, MatchThree.CBoardAnalyzer.CSimpleBoard pBoard, bool bAvoidMatches, bool bInitial)
	{
		List<PuzzlePiece> tried = new List<PuzzlePiece>();
		int nTries = Mathf.Max(8, psd.matchingTypes.Count * 4);
		PuzzlePiece ppFirst = null;
		for (int i = 0; i < nTries; ++i)
		{
			PuzzlePieceSet.WeightedPiece wp = psd.nextWP;
			PuzzlePiece pp = wp != null ? wp.prefab : null;
			if (pp == null)
			{
				return null;
			}
			if (ppFirst == null)
			{
				ppFirst = pp;
			}
			if (!bAvoidMatches || pBoard == null || !pp.IsMatchingType)
			{
				return pp;
			}
			if (tried.Contains(pp))
			{
				continue;
			}
			tried.Add(pp);
			if (!m_pBoardAnalyzer.CalcHasMatchesAfterFill(cr, pp, pBoard))
			{
				return pp;
			}
		}
		return ppFirst;
	}

	void MatchThree_CollectDroppers()
	{
		m_droppersToCollect.Clear();
		foreach (PuzzlePiece pp in allPieces)
		{
			if (pp != null && pp.IsDropper && !pp.IsMoving && !pp.isDying && pp.boardSpot != null && pp.boardSpot.boardCell.isBasket)
			{
				m_droppersToCollect.Add(pp);
			}
		}
		foreach (PuzzlePiece pp in m_droppersToCollect)
		{
			int nScoreID = m_ScoreHandler.getID();
			m_ScoreHandler.addScore(ScoreRes.Get.m_EggCollect, nScoreID, pp.transform.position);
			m_ScoreHandler.flushScore(nScoreID);
			pp.m_DieMode = PuzzlePiece.eDieModes.collect;
			pp.Die(true);
			m_bSpotsHit = true;
		}
		if (m_droppersToCollect.Count > 0)
		{
			MatchThree_RequestFill();
		}
	}

	IEnumerator MatchThree_crProcessPostMoveQueue()
	{
		while (m_PostMoveQueue.Count > 0)
		{
			PuzzlePieceMod ppm = m_PostMoveQueue.Dequeue();
			m_dLastPostMoveQueueUse = puzzleTime;
			if (ppm != null && ppm.getPuzzlePiece != null)
			{
				HitInfo hi = new HitInfo(0, ppm, 0f, true, true, false, true, m_ScoreHandler.getID());
				HitPuzzlePiece(ppm.getPuzzlePiece, hi);
				m_bSpotsHit = true;
				yield return StartCoroutine(crWaitForBoardSpotHits());
			}
		}
	}

	// Special pieces that wait for their target (mystery boxes) run their pending step.
	IEnumerator MatchThree_crProcessPendingPieces()
	{
		if (m_pPendingPieces.Count == 0)
		{
			yield break;
		}
		List<SpecialPiece> pending = new List<SpecialPiece>(m_pPendingPieces);
		m_pPendingPieces.Clear();
		m_dLastSpecialPieceTrigger = puzzleTime;
		foreach (SpecialPiece sp in pending)
		{
			if (sp != null)
			{
				yield return StartCoroutine(sp.crPending());
			}
		}
	}

	public void RebuildPotentialMoves()
	{
		if (m_pBoardAnalyzer == null)
		{
			return;
		}
		m_pBoardAnalyzer.ClearPotentialMatches();
		m_pBuildMovesBoard.Fill(this);
	}

	// Finds the moves the board holds, nMovesPerFrame spots a frame, so hints and the shuffle
	// check know them.
	public void BuildPotentialMoves(int nMovesPerFrame)
	{
		if (m_crBuildMoves != null)
		{
			StopCoroutine(m_crBuildMoves);
		}
		RebuildPotentialMoves();
		m_crBuildMoves = StartCoroutine(crBuildPotentialMoves(Mathf.Max(1, nMovesPerFrame)));
	}

	IEnumerator crBuildPotentialMoves(int nMovesPerFrame)
	{
		while (!m_pBoardAnalyzer.ArePotentialMatchesReady())
		{
			m_pBoardAnalyzer.BuildPotentialMatches(nMovesPerFrame, m_pBuildMovesBoard);
			yield return null;
		}
		m_crBuildMoves = null;
	}

	// Finds every move at once.
	public void BuildAllPotentialMoves()
	{
		if (m_crBuildMoves != null)
		{
			StopCoroutine(m_crBuildMoves);
			m_crBuildMoves = null;
		}
		RebuildPotentialMoves();
		while (!m_pBoardAnalyzer.ArePotentialMatchesReady())
		{
			m_pBoardAnalyzer.BuildPotentialMatches(int.MaxValue, m_pBuildMovesBoard);
		}
	}

	public int potentialMoveCount { get { return m_pBoardAnalyzer != null ? m_pBoardAnalyzer.potentialMatchCount : 0; } }

	// The board needs a shuffle once its moves are known and there are none.
	bool MatchThree_NeedsShuffle()
	{
		if (m_pBoardAnalyzer == null || isRoundOver || isCascading || isShuffling || anyMoving)
		{
			return false;
		}
		return m_pBoardAnalyzer.ArePotentialMatchesReady() && m_pBoardAnalyzer.potentialMatchCount == 0;
	}

	public IEnumerator crCheckShuffle(bool bForce)
	{
		BuildAllPotentialMoves();
		if (bForce || MatchThree_NeedsShuffle())
		{
			yield return StartCoroutine(MatchThree_crShuffle(PuzzleLevel.MatchBuilder.eTypes.shuffle));
		}
	}

	// Deals the movable pieces out again over their spots until the board has a move and no
	// match; the no-shuffle spots keep theirs.
	IEnumerator MatchThree_crShuffle(PuzzleLevel.MatchBuilder.eTypes eType)
	{
		isShuffling = true;
		List<BoardSpot> spots = new List<BoardSpot>();
		List<PuzzlePiece> pieces = new List<PuzzlePiece>();
		foreach (BoardSpot bs in board)
		{
			if (bs.puzzlePiece != null && bs.swappable && IsBasicGem(bs.puzzlePiece) && !puzzleLevelData.noShuffleCRPairs.Contains(bs.coordinates))
			{
				spots.Add(bs);
				pieces.Add(bs.puzzlePiece);
			}
		}
		int nTries = 0;
		bool bHasMatches = false;
		do
		{
			for (int i = pieces.Count - 1; i > 0; --i)
			{
				int j = UnityEngine.Random.Range(0, i + 1);
				PuzzlePiece t = pieces[i];
				pieces[i] = pieces[j];
				pieces[j] = t;
			}
			for (int i = 0; i < spots.Count; ++i)
			{
				spots[i].puzzlePiece = pieces[i];
			}
			m_pSimpleBoard.Fill(this);
			m_pBoardAnalyzer.BuildInitialBoard(m_pSimpleBoard, true);
			bHasMatches = m_pBoardAnalyzer.CalcHasMatches(m_pSimpleBoard);
			if (bHasMatches)
			{
				MatchThree_ReplacePiecesToRemoveMatches(m_pBoardAnalyzer, m_pSimpleBoard);
				pieces.Clear();
				foreach (BoardSpot bs in spots)
				{
					pieces.Add(bs.puzzlePiece);
				}
				m_pSimpleBoard.Fill(this);
				m_pBoardAnalyzer.BuildInitialBoard(m_pSimpleBoard, true);
				// Spots with a single colour can't be changed, so a match may be left.
				bHasMatches = m_pBoardAnalyzer.CalcHasMatches(m_pSimpleBoard);
			}
			BuildAllPotentialMoves();
			++nTries;
		}
		while ((bHasMatches || m_pBoardAnalyzer.potentialMatchCount == 0) && nTries < 64 && pieces.Count > 1);

		// Too few colours to ever make a move: new pieces are dealt from the sets.
		if (m_pBoardAnalyzer.potentialMatchCount == 0)
		{
			foreach (BoardSpot bs in spots)
			{
				if (bs.puzzlePiece != null)
				{
					bs.puzzlePiece.m_DieMode = PuzzlePiece.eDieModes.silent;
					bs.puzzlePiece.Die(false);
				}
			}
			BuildFill();
		}

		foreach (BoardSpot bs in spots)
		{
			if (bs.puzzlePiece != null)
			{
				bs.puzzlePiece.SwapToCR(false, puzzleLevelGameRes.m_SwapSettings.m_SwapTime * 2f, 0, false, 0f, false);
			}
		}
		while (anyMoving)
		{
			yield return null;
		}
		isShuffling = false;
		BuildAllPotentialMoves();
	}

	#endregion

	#region Fill pauses

	public Guid HoldFill()
	{
		return m_hsFillPauseAll.Hold();
	}

	// Holds the fill for at most fSeconds.
	public Guid SetFillPuaseAll(float fSeconds)
	{
		Guid id = m_hsFillPauseAll.Hold();
		if (fSeconds < float.MaxValue)
		{
			StartCoroutine(crReleaseFillPause(id, fSeconds));
		}
		return id;
	}

	IEnumerator crReleaseFillPause(Guid id, float fSeconds)
	{
		yield return new WaitForSeconds(fSeconds);
		StopFillPause(id);
	}

	public void StopFillPause(Guid id)
	{
		m_hsFillPauseAll.Release(id);
	}

	#endregion

	#region Obstacles

	void MatchThree_RefreshBestPathFollowerPaths()
	{
		if (followerManager == null || followers == null)
		{
			return;
		}
		foreach (PathFollower pf in followers)
		{
			if (pf != null)
			{
				pf.RefreshBestPath();
			}
		}
	}

	public IEnumerator crCheckPaths()
	{
		if (followerManager == null)
		{
			yield break;
		}
		bool bWalked = false;
		yield return StartCoroutine(followerManager.crCheckPaths(b => bWalked = b));
		if (bWalked)
		{
			m_bSpotsHit = true;
		}
		yield return StartCoroutine(MatchThree_crWaitForPathFollowersToStop());
	}

	bool MatchThree_AreAnyPathFollowersMoving()
	{
		if (followers == null)
		{
			return false;
		}
		foreach (PathFollower pf in followers)
		{
			if (pf != null && pf.isMoving)
			{
				return true;
			}
		}
		return false;
	}

	IEnumerator MatchThree_crWaitForPathFollowersToStop()
	{
		while (MatchThree_AreAnyPathFollowersMoving())
		{
			yield return null;
		}
	}

	void MatchThree_TryResetPies()
	{
		if (pies == null)
		{
			return;
		}
		foreach (Pie pie in pies)
		{
			if (pie != null)
			{
				pie.TryReset();
			}
		}
	}

	void MatchThree_TryDestroyPies()
	{
		if (pies == null)
		{
			return;
		}
		foreach (Pie pie in pies)
		{
			if (pie != null && pie.TryDestroy())
			{
				m_bSpotsHit = true;
				MatchThree_RequestFill();
			}
		}
	}

	bool MatchThree_AreAnyPiesActive()
	{
		if (pies == null)
		{
			return false;
		}
		foreach (Pie pie in pies)
		{
			if (pie != null && pie.served && !pie.destroyed)
			{
				return true;
			}
		}
		return false;
	}

	bool MatchThree_AreAnyCakesMoving()
	{
		if (cakes == null)
		{
			return false;
		}
		foreach (Cake cake in cakes)
		{
			if (cake != null && cake.IsAnimating())
			{
				return true;
			}
		}
		return false;
	}

	// Climbers climb after the move; one that reaches the top breaks what it climbed on.
	IEnumerator MatchThree_crProcessClimbers()
	{
		if (climbers == null)
		{
			yield break;
		}
		foreach (Climber climber in climbers.ToArray())
		{
			if (climber != null && climber.onBoard && climber.IsOnTop() && climber.pendingClimbs > 0)
			{
				yield return StartCoroutine(climber.crClimb());
				m_bSpotsHit = true;
				MatchThree_RequestFill();
			}
		}
	}

	IEnumerator MatchThree_crMoveClimbers()
	{
		if (climbers == null)
		{
			yield break;
		}
		foreach (Climber climber in climbers.ToArray())
		{
			if (climber != null)
			{
				yield return StartCoroutine(climber.crClimb());
			}
		}
	}

	IEnumerator MatchThree_crAddNewClimbers()
	{
		if (climberManager == null || climberManager.ropes == null || puzzleLevelData.puzzleLevel.m_ClimberIntroData.m_IntroSpots == null)
		{
			yield break;
		}
		foreach (PuzzleLevel.ClimberIntroSpot spot in puzzleLevelData.puzzleLevel.m_ClimberIntroData.m_IntroSpots)
		{
			CRPair cr = new CRPair(spot.m_Coords);
			BoardSpot bs = GetBoardSpot(cr);
			if (bs == null || climbers.Any(c => c != null && c.coordinates.col == cr.col))
			{
				continue;
			}
			if (bs.canHoldPiece)
			{
				climberManager.BuildClimber(cr, CharacterType.NOCHARACTER).AddToBoard(true);
				m_bSpotsHit = true;
			}
		}
	}

	// The conveyor belts move their pieces one step; the callback says whether any moved.
	public IEnumerator crConveyorBelt(Action<bool> onDone)
	{
		bool bMoved = false;
		if (m_ConveyorBelts != null)
		{
			foreach (Transport t in m_ConveyorBelts)
			{
				bool bThis = false;
				yield return StartCoroutine(t.crMove(this, b => bThis = b));
				bMoved |= bThis;
			}
		}
		if (onDone != null)
		{
			onDone(bMoved);
		}
	}

	#endregion
}
