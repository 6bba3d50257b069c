/*
 * Runs the match-three side of the puzzle board: it sets up the shared analysis state, builds the
 * board spot grid and fills it with starting pieces, and turns queued screen input into piece
 * selections and moves. MatchThree_Init allocates the lists, configs and managers that
 * MatchThree_SetupBoard later uses, and starts the fill watcher coroutine. MatchThree_SetupBoard
 * fills the grid in passes, then replaces pieces until no starting matches remain or a loop cap is
 * reached. The piece-selector coroutine takes one queued touch per frame, and both it and the
 * swipe path hand completed selections to MatchThree_crFinishMove.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

public partial class Puzzle : MonoBehaviour
{
	private const int POTENTIAL_MOVES_PER_FRAME	= 3;

    /// <summary>
    /// Also the first entry of MORE_MOVES_PRODUCTS below.
    /// </summary>
    public const string MORE_MOVES_PRODUCT = "moremoves";
    public const int MAX_PATHING_NODES = 96;
	
	/// <summary>
	/// Static, so it is shared by every Puzzle; each constructor call adds one.
	/// </summary>
	public static int ms_nInstanceCount = 0;
	
	private STouchInfo	m_pLastTouchInfo			= new STouchInfo();
	private bool	m_bMatchesDestected				= false;
	private double	m_fLastBlockDestroyTime			= 0.0;


	/// <summary>
	/// Created in MatchThree_SetupBoard with the board's rows and columns; it stays null until then
	/// and is reset to null again in MatchThree_Deinit.
	/// </summary>
	private MatchThree.CBoardAnalyzer m_pBoardAnalyzer = null;
	/// <summary>
	/// Simple snapshot of the board that the analyzer checks for matches; setup updates it one spot
	/// at a time as pieces are placed.
	/// </summary>
	private MatchThree.CBoardAnalyzer.CSimpleBoard m_pSimpleBoard = null;
	public  bool	m_bSpotsHit = false;

	private int		m_nSpecialPieceMergeCount	= 0;
	
	private Coroutine m_crBuildMoves = null;
	/// <summary>
	/// Second simple board from the same analyzer, kept apart from m_pSimpleBoard so the two never
	/// share state.
	/// </summary>
	private MatchThree.CBoardAnalyzer.CSimpleBoard m_pBuildMovesBoard = null;
	
	private List<MatchThree.CBoardAnalyzer.CMatchBlock> m_pTempMatchBlocks				= null;
	private List<MatchThree.CBoardAnalyzer.CMatchBlock> m_pTryHitSpotsMatchBlocks		= null;
	private List<MatchThree.CBoardAnalyzer.CMatchBlock> m_pTryHitSpecialPieceMatchBlocks = null;

	private int m_nNumCascadeMatches = 0;
	
	
	private List<SpecialPiece> m_pPendingPieces				= null;	// these pieces are waiting for their target to be set before activating.
	private double m_dLastSpecialPieceTrigger = 0;	// the time they were last triggered, used for intervals on triggers
	
	private List<SpecialPiece> m_pPostCascadePendingPieces	= null;
	
	private ZPool	m_pMatchBorders				= null;
	
	private bool		m_bRequestFill			= false;
	private PuzzleLevel.MatchBuilder.eTypes m_eFillType = PuzzleLevel.MatchBuilder.eTypes.fillNoSpecials;
	
	private bool		m_bFillDone				= false;
	
	private int			m_nNumBlocksBeingDestroyed = 0;
	
	private List<PuzzlePiece> m_droppersToCollect = new List<PuzzlePiece>(16);
	
	public GameObjectPools m_gameObjectManager	= null;
	public Transform	m_ObjectManagerObjects	= null;

	public PuzzleHintManager hintManager;

	public Transform	m_ParticlePops 				= null;
	
	
	public float puzzleMargin				= .05f;
	public float puzzleAreaTopByPercentage	= .69f;
	public float puzzleAreaBottomByPercentage	= .10f;	// might become puzzleAreaBottom byPercentage
	public float puzzleZ					= 0f;
	public float maxCameraOffset			= 1.2f;
	
	private float m_fPieceDepth				= 0f;
	private float m_fParticleDepth			= 0f;
	
	public Transform	m_BoardSpotContainer		= null;
	
	public Transform	m_PieceDarkenContainer = null;
	public GameObject	m_PieceDarken = null;
	
	public Transform	m_BoardSpotHighlightContainer = null;
	public GameObject	m_BoardSpotHighlight = null;
	public AnimationClip m_BoardSpotHighlightShow = null;
	public AnimationClip m_BoardSpotHighlightPulse = null;
	public AnimationClip m_BoardSpotHighlightStop = null;
	
	public GameObject m_PieceReplaceDoggyFX = null;
	
	// FTUE
	public int m_FailedInputToFTUE	= 3;
	public List<PuzzleFTUESteps> m_FailedInputFTUE = null;
	public float m_FingerSpeed = 2f; // units per second
	
	// PuzzlePiece animation (mostly from board spot for efficiency)
	public AnimationClip m_PieceLoopAnimClip			= null;
	public AnimationClip m_CollectibleEffectAnimClip	= null;
	public AnimationClip m_NormalDieAnim = null;
	public AnimationClip m_DragTargetCollectAnimClip	= null;
	public AnimationClip m_PieceBounceAnimClip			= null;
	public AnimationClip m_PieceBombTargetFloatAnimClip = null;

    static float ms_fOutOfMovesChoiceWaitTime = 0.0f;	// Used to pause while Out of Moves message is above the board.

    public ui m_UI = new ui();
	
	private GameObject m_UIRoundOver = null;
	private GameObject m_UIInGameSettings = null;
	private GameObject m_UINoMoreLives = null;
	private GameObject m_UIStarterPackOffer = null;
    private GameObject m_UINextQuestNotificationReminder = null;
	private GameObject m_CrossPromoPopupInstance = null;
	private GameObject m_PieceFTUEArrowInstance = null;
	
    private PuzzleHints m_puzzleHints = null;

	private Queue<Vector2> m_InputQueue 	= null;
	private PieceEffect.Instance m_holdSelectEffectInstance	= null;
	
	/// <summary>
	/// Shared half-unit vector, built once for all instances.
	/// </summary>
	private static Vector3 m_vHalf = Vector3.one * 0.5f;
	
	private HoldSystem m_HoldInput = null;
	private System.Guid m_GameHold;
	private System.Guid m_ModalHold;

	private bool m_bStartInputWait = false;
	
	
	private List<string> m_sBackButtonFunction = null;
	private bool m_bPuzzleHelpHasBeenSurfaced = false;

    #region Public Data

    #region Public Methods
    public bool isCascading { get; set; }
    public bool conveyorMoving { get; private set; }	// indicates puzzle is has conveyor belts in motion
	public bool isShuffling { get; set; }
	
	/// <summary>
	/// Read-only view of m_nNumCascadeMatches.
	/// </summary>
	public int cascadeMatches { get { return m_nNumCascadeMatches; } }
    #endregion

	private Camera m_cam = null;

	public AITargeting aiTargeting { get; private set; }

    #endregion

	public List<Climber> climbers = null;

	public List<PathFollower> followers;
	public int				  followersComplete = 0;
	public List<PathExit>     followerExits;
	public ClimberManager climberManager { get; private set; }
	public PathFollowerManager followerManager { get; private set; }

	public WalkerManager walkerManager { get; private set; }
    public PuzzleLevelGameRes puzzleLevelGameRes { get; private set; }
	public List<Cake> cakes;
    public List<Pie> pies;
	
	private int	m_nOnBoardSpotCount = 0;
	private int	m_nCurrentBoardSpotFires = 0;

	private PuzzlePiece m_pFTUEUsePowerupRequiredPiece = null;
	private List<BoardSpot> m_PowerupHittableBoardSpots = null;
    private List<Transport> m_ConveyorBelts = null;
    private List<Transport> m_Teleports = null;

	public PuzzleLevelGameRes.SplashBonusConfig splashBonusConfig { get; private set; }
	public PuzzleLevelGameRes.PowerupConfig powerupConfig { get; private set; }
	public PuzzleLevelGameRes.CascadeLimit cascadeLimit { get; private set; }
	public BoardRevealManager m_pBoardRevealManager { get; private set; }
    public BoardExpansionManager m_pBoardExpansionManager { get; private set; }
    public BossManager m_pBossManager { get; private set; }

    private bool m_bQuickFailBombShouldRequestDefusePurchase = false;

    bool bPauseRetry = false;

	private int m_DisablePauseMenu = 0;

	public bool m_ScalePieces = true;
	private int? m_nExtendGameCostOverride = null;
	public PuzzleScoreHandler m_ScoreHandler;
	
	List<PuzzlePiece> m_tempRandomPieces = new List<PuzzlePiece>(128);
	
	ZEventBank m_EventBank = null;
	

    #region Monos/StartupShutdown stuff

	bool m_bDoNotProcess = false;
	bool m_WaitingOnExtengGamePurchase = false;
	PowerupInventoryEvent.Inventory m_SelectedPowerup;
	PowerupPresentation m_pSelectPresentation = null;

	bool m_PowerupInProgress = false;
	bool m_RetractPowerupInProgress = false;
	bool m_FullPowerupSequenceInProgress = false;
	// Magic common money promos
	public string[] MORE_MOVES_FIRST_TIME_PRODUCTS = new string[]
	{
		"moremovesfirsttimea",
		"moremovesfirsttimeb",
		"moremovesfirsttimec",
		"moremovesfirsttimed" 
	};
	/// <summary>
	/// Product IDs for the more-moves offer; entry 0 is the MORE_MOVES_PRODUCT constant.
	/// </summary>
	string[] MORE_MOVES_PRODUCTS = new string[]
	{
		MORE_MOVES_PRODUCT,
		"moremoves2",
		"moremoves3",
		"moremoves4",
		"moremoves5",
		"moremoves6",
		"moremoves7"
	};
	string m_ActiveOutOfMovesProductID = null;
	
	int m_FailCount = 0;
	
	private bool m_bResume = false;
	private bool m_bPaused = false;
	private GameObject m_PauseMenuDialog = null;

	private bool m_bMultiSwap = false;
	private HoldSystem m_hsFillPauseAll = new HoldSystem();
	private bool m_bSideFillDir = false;
	private List<BoardSpot> m_actives = new List<BoardSpot>(128);
	private List<BoardSpot> m_activesRev = new List<BoardSpot>(128);
	private Stack<BoardSpot> m_fillStack = new Stack<BoardSpot>(128);
	private bool m_bFillNewPiecesRequest = false;

	private float m_fInputStartTime = 0f;
	private bool m_bFinishingMove = false;
	private int m_nFailedInputCount = 0;
	private bool m_ShownFailedInputFTUE = false;
	private GameObject m_UILastCall = null;

	private Queue<PuzzlePieceMod> m_PostMoveQueue = new Queue<PuzzlePieceMod>();
	private double m_dLastPostMoveQueueUse = 0;
	private int m_nCurrTypeLineClearType = 0;
	private int m_DimmedCount = 0;

	private GameObject m_UIFTUE = null;
	private GameObject m_UIFTUESkip = null;
	private GameObject m_ftueSkipButton = null;

	private int m_nPuzzlePieceHits = 0;
	private int m_nSpecialPieceActive = 0;
	
	/// <summary>
	/// Only counts instances; it touches nothing else, since Unity sets up MonoBehaviour state
	/// later through its own calls.
	/// </summary>
	private Puzzle()
	{
        ms_nInstanceCount++;
	}
    #endregion
	
    #region Match Three

    /// <summary>
    /// Must run before MatchThree_SetupBoard: walkerManager and m_pBoardExpansionManager are only
    /// built by setup when they are non-null, and the match-block and pending-piece lists are null
    /// until allocated here.
    /// </summary>
    void MatchThree_Init()
	{
		// The hints prefab comes from a Resources path held in m_UI. GetComponent can return null,
		// so Setup is only called when the component exists.
		var go = Prefabber.Build(Resources.Load(m_UI.m_puzzleHints) as GameObject, transform, true);
        m_puzzleHints = go.GetComponent<PuzzleHints>();
        if (m_puzzleHints != null)
        {
            m_puzzleHints.Setup(this);
        }
		
		// Match border objects are pooled under m_ObjectManagerObjects, so they share that parent.
		m_pMatchBorders = new ZPool(Game.Get.levelSetPrefabs.m_MatchBorder, m_ObjectManagerObjects.transform);
		
		// Initial capacities only; the lists grow if more blocks or pieces are added.
		m_pTempMatchBlocks 				= new List<MatchThree.CBoardAnalyzer.CMatchBlock>(32);
		m_pTryHitSpotsMatchBlocks		= new List<MatchThree.CBoardAnalyzer.CMatchBlock>(32);
		m_pTryHitSpecialPieceMatchBlocks	= new List<MatchThree.CBoardAnalyzer.CMatchBlock>(8);

		m_pPendingPieces				= new List<SpecialPiece>(64);
		m_pPostCascadePendingPieces		= new List<SpecialPiece>(64);
		
		aiTargeting = new AITargeting();

		
       // A level's custom config replaces the shared game-resource default when its override flag
       // is set. Cascade limits below follow the same rule.
       if( puzzleLevelData.puzzleLevel.m_CustomConfig.m_OverrideSplashBonus )
            splashBonusConfig = puzzleLevelData.puzzleLevel.m_CustomConfig.m_SplashBonus;
        else
            splashBonusConfig = puzzleLevelGameRes.m_SplashBonusSettings.m_Config;

		if( puzzleLevelData.puzzleLevel.m_CustomConfig.m_OverrideCascadeLimit)
			cascadeLimit = puzzleLevelData.puzzleLevel.m_CustomConfig.m_CascadeLimit;
		else
			cascadeLimit = puzzleLevelGameRes.m_CascadeSettings.m_DefaultLimit;
		
		// Evaluated right away with zero and the current assistance level, so cascadeLimit is set
		// up before any cascade happens.
		cascadeLimit.Evaluate( 0, puzzleAssistance.assistanceLevel );

		powerupConfig = puzzleLevelGameRes.m_PowerupSettings.m_Config;

		walkerManager = new WalkerManager();

		// The expansion manager exists only for levels with at least one switch control, so other
		// code must handle a null m_pBoardExpansionManager.
		if( puzzleLevelData.puzzleLevel.m_SwitchControls.Count > 0 ) m_pBoardExpansionManager = gameObject.AddComponent<BoardExpansionManager>();

		InitObjective();

        // Unity stops this coroutine if the GameObject is disabled or the component is destroyed.
        StartCoroutine(MatchThree_crFillWatcher());
	}
	
	/// <summary>
	/// The level's collectible type creates at most one of the reveal manager or the path-follower
	/// manager. The boss manager is added on its own, only when boss data exists and is enabled for
	/// the level.
	/// </summary>
	void InitObjective()
	{
		PuzzleLevel.CollectibleRequirement.CTypes cType = puzzleLevelData.collectibleType;
		if( cType == PuzzleLevel.CollectibleRequirement.CTypes.BoardReveal )
		{
			m_pBoardRevealManager = gameObject.AddComponent<BoardRevealManager>();
		}
		else if( cType == PuzzleLevel.CollectibleRequirement.CTypes.BuildPath )
		{
			followerManager = new PathFollowerManager();
		}

		if( puzzleLevelData.puzzleLevel.m_BossData != null && puzzleLevelData.puzzleLevel.m_BossData.m_UseBossOnThisLevel == true )
		{
			m_pBossManager = gameObject.AddComponent<BossManager>();
		}
	}

	/// <summary>
	/// Drops the analyzer and both simple boards, destroys the hints object after clearing its
	/// listeners, and unhooks the follower manager before releasing it. Clearing listeners first
	/// stops events from reaching objects that are being released.
	/// </summary>
	void MatchThree_Deinit()
	{
		aiTargeting                = null;
		m_pBoardAnalyzer           = null;
		m_pSimpleBoard             = null;
		m_pBuildMovesBoard         = null;
        if (m_puzzleHints != null)
        {
            m_puzzleHints.ClearListeners();
            ZDestroy.Destroy(m_puzzleHints.gameObject);
            m_puzzleHints = null;
        }

		if(followerManager != null)
		{
			followerManager.ClearListeners();
			followerManager = null;
		}

		if (climberManager != null)
		{
			climberManager = null;
		}

		walkerManager = null;
	}
	
	void MatchThree_SetupBoard()
	{
		if( @get == null )	return;

		// All the BoardCell information:
		board		= new List< BoardSpot >( (cols * rows ) );
        boardCells  = new List<BoardCell>(cols * rows);
		
		// CRPair.zero is the starting value, and both loops reuse this one pair as their counter.
		CRPair crPair = CRPair.zero;
		int nNumPlayableSpots = 0;

		for(crPair.row = 0; crPair.row < rows; ++crPair.row)
		{
			for(crPair.col = 0; crPair.col < cols; ++crPair.col)
			{
				PieceSetData psd				= puzzleLevelData.GetMapPieceSetData( crPair );
				PuzzlePieceSet.WeightedPiece newPuzzlePieceType	= psd.next;
				BoardModsAndPiece bmp			= new BoardModsAndPiece( newPuzzlePieceType, psd, null );
				BoardSpot bsNewBoardSpot				= new BoardSpot(crPair, bmp);
				// Only spots that are neither steel-blocked nor off the board count as playable.
				// That count, not rows * cols, sizes the object pools below.
				if(bsNewBoardSpot.steelBlocked == false && bsNewBoardSpot.offBoard == false)
				{
					++nNumPlayableSpots;
				}
				board.Add( bsNewBoardSpot );

                boardCells.Add(bsNewBoardSpot.boardCell);
			}
		}
		
		
		GameObjectPools.@get.SetBoardSize( nNumPlayableSpots );

        if ((ObjectiveResManager.instance != null))
        {
            ObjectiveResManager.instance.SetPoolBoardSize(nNumPlayableSpots);
        }
		
		if(walkerManager != null)
		{
			walkerManager.Build( puzzleLevelData.puzzleLevel.m_WalkerData );
		}

        m_pBoardAnalyzer = new MatchThree.CBoardAnalyzer( rows, cols, this );
        
		// Both simple boards must be created after the analyzer, since it produces them.
		m_pSimpleBoard = m_pBoardAnalyzer.CreateSimpleBoard();
		m_pBuildMovesBoard = m_pBoardAnalyzer.CreateSimpleBoard();
		
		MatchThree.CBoardAnalyzer pBoardAnalyzer = MatchThree_GetBoardAnalyzer();
		MatchThree.CBoardAnalyzer.CSimpleBoard pSimpleBoard = m_pSimpleBoard;
		pBoardAnalyzer.BuildInitialBoard( pSimpleBoard, true );
		// Spots with one matching type are filled first, then spots with two, then every spot
		// still empty. The most constrained spots are placed before the freer ones are chosen
		// around them.
		MatchThree_SetupInitialPieces( 1, pBoardAnalyzer, pSimpleBoard );
		MatchThree_SetupInitialPieces( 2, pBoardAnalyzer, pSimpleBoard );
		MatchThree_SetupInitialPieces( int.MaxValue, pBoardAnalyzer, pSimpleBoard );
		
		// Passes can still leave matches when constrained spots force them, so a replacement pass
		// follows only if any match exists.
		bool bHasMatches = pBoardAnalyzer.CalcHasMatches( pSimpleBoard );
		if( bHasMatches )
			MatchThree_ReplacePiecesToRemoveMatches( pBoardAnalyzer, pSimpleBoard );
        
		IceBlock.BuildAll(puzzleLevelData.puzzleLevel.m_IceBlocks);



		climberManager = new ClimberManager();
		climbers = climberManager.BuildAll(puzzleLevelData.puzzleLevel.m_ClimberIntroData, puzzleLevelData.puzzleLevel.m_Climbers);
		if(followerManager != null)
		{
			followers = followerManager.BuildAll(puzzleLevelData.puzzleLevel.m_PathFollowerData);
			followerExits = followerManager.GetExits();
		}
		if( m_pBoardRevealManager != null )
		{
			m_pBoardRevealManager.BuildAll();
		}
        cakes = Cake.BuildAll(puzzleLevelData.puzzleLevel.m_Cakes);
        pies = Pie.BuildAll(puzzleLevelData.puzzleLevel.m_Pies);

		if(puzzleLevelData.puzzleLevel.m_MysteryBoxData != null)
		{
			puzzleLevelData.puzzleLevel.m_MysteryBoxData.Build();
		}

        if (m_pBoardExpansionManager != null)
        {
            m_pBoardExpansionManager.BuildAll();
        }

		Prefabber.Build(puzzleLevelData.puzzleLevelSetRes.m_Background, transform, true);

		BuildTransports();

		BuildBoardCellRelatives();

        // Runs after transports and cell relatives are built, so each spot's mods start with the
        // finished board around them.
        for (crPair.row = 0; crPair.row < rows; ++crPair.row)
        {
            for (crPair.col = 0; crPair.col < cols; ++crPair.col)
            {
                var pBoardSpot = GetBoardSpot(crPair);
                pBoardSpot.InitMods();
            }
        }

		puzzleLevelData.CalcMicroEventsLeft();
    }

	/// <summary>
	/// Only for views that scroll vertically. In each column from 0 to cols-1, the cell nearest the
	/// top of the active block that is not passThru becomes a fill point and loses its parents. A
	/// column made only of passThru cells gets no fill point.
	/// </summary>
	void MatchThree_SetupBoardPostRound()
	{
		if( false == puzzleView.isScrollableY ) return;

		// color fills from bottom up until set
		// gravity has not been applied by this point.
		CRBlock crActive = puzzleView.crbActive;
		CRPair crfill = new CRPair();
		for( ; crfill.col < cols; ++crfill.col )
		{
			CRPair min = crActive.min;
			for( crfill.row = min.row; crfill.row <= crActive.max.row; ++crfill.row )
			{
				var boardCell = GetBoardCell( crfill );
				if( boardCell.passThru )
					continue;

				SetFillPoint( boardCell, true );
				boardCell.ClearParents();
				// Stops at the first such cell, so each column gets at most one fill point.
				break;
			}
		}

	}

	/// <summary>
	/// Places pieces only in empty spots whose piece set has at most nMaxPieceOptions matching
	/// types. With 1, a spot with two types is skipped; with int.MaxValue, every empty spot is
	/// filled. After each placement, the simple board spot and the analyzer spans are updated, so
	/// the next spot's prefab choice sees the pieces already placed.
	/// </summary>
	void MatchThree_SetupInitialPieces( int nMaxPieceOptions, MatchThree.CBoardAnalyzer pBoardAnalyzer, MatchThree.CBoardAnalyzer.CSimpleBoard pSimpleBoard )
	{
		float fPieceZ = GetPieceDepth();
		CRPair crNext = CRPair.zero;
		for(crNext.row = 0; crNext.row < rows; ++crNext.row)
		{
			for(crNext.col = 0; crNext.col < cols; ++crNext.col)
			{
				var pBoardSpot = GetBoardSpot( crNext );

				// ignore this board position if is has a piece in it.
				if (pBoardSpot.puzzlePiece != null)
					continue;
				
				PieceSetData pPieceSetData = puzzleLevelData.GetMapPieceSetData( crNext );

				int	nNumPieces = pPieceSetData.matchingTypes.Count;
				if( nNumPieces > nMaxPieceOptions )
					continue;

                PuzzlePiece puzzlePiecePrefab = MatchThree_SelectPrefabForFill(crNext, pPieceSetData, pSimpleBoard, true, true);

                BoardModsAndPiece bmpPiece = pBoardSpot.bmp;
                bmpPiece.puzzlePiece = puzzlePiecePrefab;
                MakePiece(crNext, bmpPiece, fPieceZ, false, true);
				// Stickies are applied right after the piece is made, before the simple board
				// reads the spot.
				pBoardSpot.ApplyStickies();

                pSimpleBoard.UpdateSpot( crNext, this, false );				// Update the single spot just updated.
				pBoardAnalyzer.UpdateSpans( crNext, pSimpleBoard );		// Optimize for a single element update to the SimpleBoard
			}
		}


	}



	/// <summary>
	/// Collects every piece that is part of a match and whose spot allows more than one type, then
	/// swaps each one for a new choice. The queue is re-checked when each piece is dequeued,
	/// because an earlier swap may already have broken its match. A new piece that still matches is
	/// queued again. The counter caps the work at 256 swaps, so the board can still hold matches
	/// when the cap runs out.
	/// </summary>
	void MatchThree_ReplacePiecesToRemoveMatches( MatchThree.CBoardAnalyzer pBoardAnalyzer, MatchThree.CBoardAnalyzer.CSimpleBoard pSimpleBoard )
	{
		float fPieceZ = GetPieceDepth();

		Queue<PuzzlePiece> pPieceQueue = new Queue<PuzzlePiece>();
		CRPair crNext = CRPair.zero;
		for(crNext.row = 0; crNext.row < rows; ++crNext.row)
		{
			for(crNext.col = 0; crNext.col < cols; ++crNext.col)
			{
				BoardSpot pBoardSpot = GetBoardSpot( crNext );
				PuzzlePiece pPuzzlePiece = pBoardSpot.puzzlePiece;
				if( pPuzzlePiece == null )	continue;
				// Spots with one matching type or fewer are skipped; replacing their piece could
				// not change its type.
				if( puzzleLevelData.GetMapPieceSetData( crNext ).matchingTypes.Count <= 1 )	continue;
				if( false == pBoardAnalyzer.CalcHasMatchAtCoord( pSimpleBoard, crNext ) )	continue;

				pPieceQueue.Enqueue( pPuzzlePiece );
			}
		}

		int nSafeLimitCounter = 256;
		while( pPieceQueue.Count > 0 && nSafeLimitCounter > 0 )
		{
			PuzzlePiece pPuzzlePiece = pPieceQueue.Dequeue();
			// The coordinates are read before Die, while the piece still reports where it sits.
			crNext = pPuzzlePiece.coordinates;
			
			BoardSpot pBoardSpot = GetBoardSpot( crNext );
			PieceSetData pPieceSetData = puzzleLevelData.GetMapPieceSetData( crNext );

			if( false == pBoardAnalyzer.CalcHasMatchAtCoord( pSimpleBoard, crNext ) )				continue;
			if( pPieceSetData.matchingTypes.Count <= 1 )											continue;
		
			// Silent death removes the old piece without the normal death feedback, since this is
			// setup and not a player match.
			pPuzzlePiece.m_DieMode = PuzzlePiece.eDieModes.silent;
			pPuzzlePiece.Die(false);

            PuzzlePiece pMeetsCriteria = MatchThree_SelectPrefabForFill(crNext, pPieceSetData, pSimpleBoard, true, true);

            BoardModsAndPiece bmpPiece = pBoardSpot.bmp;
            bmpPiece.puzzlePiece = pMeetsCriteria;
            MakePiece(crNext, bmpPiece, fPieceZ, false, true);
			pBoardSpot.ApplyStickies();

            pSimpleBoard.UpdateSpot( crNext, this, false );				// Update the single spot just updated.
			pBoardAnalyzer.UpdateSpans( crNext, pSimpleBoard );		// Optimize for a single element update to the SimpleBoard

			// check again!, pieces will stack up n queue ifmatches still exist
			pPuzzlePiece = pBoardSpot.puzzlePiece;
			if( pPuzzlePiece != null && pBoardAnalyzer.CalcHasMatchAtCoord( pSimpleBoard, crNext ) )
			{
				pPieceQueue.Enqueue( pPuzzlePiece );
			}
			
			--nSafeLimitCounter;
		}
	}
	
	
	public MatchThree.CBoardAnalyzer MatchThree_GetBoardAnalyzer()
	{
		return m_pBoardAnalyzer;
	}
	

    /// <summary>
    /// Endless coroutine that wakes once per frame. While the round is suspended, input is held or
    /// a quit-fail is in progress, it only resets hint state and leaves queued input alone.
    /// Otherwise it shuffles when needed, tries hints, and handles at most one queued position per
    /// frame. After a move finishes, the queue is cleared, so touches queued during the move are
    /// dropped.
    /// </summary>
    IEnumerator MatchThree_crPieceSelector()
    {
        while (true)
        {
            yield return null;

            if (roundSuspended || m_HoldInput.isHeld || progressEvent.quitFail)
            {
                hintManager.HintEnable(false);
				hintManager.EnableHintStart(true);
				hintManager.EnableOrderReminderStart(true);
				continue;
            }  
            // Shuffle the Board if No moves are available when Input is clear
            
           
            if (MatchThree_NeedsShuffle())
            {
                // Input stays held while the shuffle coroutine runs and is released with the same
                // guid afterwards.
                System.Guid holdGuid = HoldInput();
                yield return StartCoroutine(MatchThree_crShuffle(PuzzleLevel.MatchBuilder.eTypes.shuffle));
                EnableInput(holdGuid);
            }

            if( activeFTUE == null && false == roundSuspended )
            {
                hintManager.TryShowHints();
            }

            if (m_InputQueue.Count == 0) continue;
            Vector2 vPos = m_InputQueue.Dequeue();

			// An entry whose x is float.MinValue is a marker, not a screen position. With exactly
			// one piece selected, it replays the touch-hold effect, restarts that piece's main and
			// subtle hints, and finishes the move if the piece's special type is set to
			// tap-to-activate.
			if (vPos.x == float.MinValue)
			{
				if (selectedList.Count == 1)
				{
					m_holdSelectEffectInstance.Destroy();
					puzzleLevelGameRes.m_SwapSettings.m_TouchHoldEffect.PlayPieceEffect(selectedList.first, null, null, m_holdSelectEffectInstance);
					if (hintManager.mainHintGroup != null && hintManager.mainHintGroup.Contains(selectedList.first))
					{
				        selectedList.first.MainHint(false, new CRPair());
				        selectedList.first.MainHint(true,  new CRPair());
					}
				
				        if (hintManager.subtleHintGroup != null && hintManager.subtleHintGroup.Contains(selectedList.first))
				        {
				        	selectedList.first.SubtleHint(false);
				        	selectedList.first.SubtleHint(true);
				        }

				        PuzzlePiece ppPiece = selectedList.first;
				        PuzzlePieceMod ppm = ppPiece.specialPieceLogicMod;
				        if(ppm != null)
				        {
				        	PuzzlePieceMod.eTypes eType = ppm.m_Type;
				        	PuzzleLevelGameRes.SpecialPieceSettings pieceSettings = puzzleLevelGameRes.m_SpecialPieceInfo.GetSettings(eType);
				        	if(pieceSettings != null && pieceSettings.m_TapToActivate == true)
				        	{
				        		yield return StartCoroutine(MatchThree_crFinishMove());
				        	}
				        }
					
				}

				m_InputQueue.Clear();
				continue;
			}
            // The screen position is turned into a world point through the camera, then into this
            // transform's local space, before it is mapped to a column and row.
            Vector2 vLocalPos = transform.InverseTransformPoint(m_cam.ScreenToWorldPoint(vPos));
            CRPair cr = LocalPosToCR(vLocalPos);

            bsLastTouched = GetBoardSpot(cr);
            // A touch off the board or on a hidden spot cancels any selection and drops the rest
            // of the queue.
            if (bsLastTouched == null || bsLastTouched.isVisible == false)
            {
                m_holdSelectEffectInstance.Destroy();
				selectedList.Clear();
                m_InputQueue.Clear();
                continue;
            }
            var p = bsLastTouched.puzzlePiece;

			STouchInfo pTouchInfo;
			MatchThree_CalcTouchInfo( p, selectedList.first, out pTouchInfo );
			// An invalid piece cancels the selection. A touched pie spot can still count as a move
			// when PieClicked returns true, setting m_bSpotsHit before finishing. Any other miss
			// is reported as an invalid move, unless the touch landed on the pause button.
			if( false == pTouchInfo.m_bValidPiece )
			{
				m_holdSelectEffectInstance.Destroy();
				selectedList.Clear();
				
				if( bsLastTouched.isInPie )
				{
					if( bsLastTouched.PieClicked() )
					{
						m_bSpotsHit = true;
						yield return StartCoroutine(MatchThree_crFinishMove());
					}
				}
				else
				{
					if( false == UIPauseButton.TestHit( vPos ) )
					{
						InvalidMove();
					}
				}

				m_InputQueue.Clear();
				continue;
			}

			// A touch marked as a fresh first selection drops any earlier selection, so the piece
			// becomes the new first piece.
			if( true == pTouchInfo.m_bFirst && selectedList.Count > 0 ) 
			{
				selectedList.Clear();
				m_holdSelectEffectInstance.Destroy();
			}

			m_pLastTouchInfo = pTouchInfo;


			bool bFirstPiece		= ( selectedList.first == null );
			bool bUpdateFirstPiece	= ( false == bFirstPiece && selectedList.first == p );
			// This is also true when nothing is selected yet; the else-if order below sends that
			// case to the first-piece branch instead.
			bool bSecondPiece		= ( false == bUpdateFirstPiece );

			if( bFirstPiece )
			{
				selectedList.startTouchPos = vLocalPos;
				selectedList.Add(p);
				ZEventSystem.Raise(new PieceSelectionEvent(PieceSelectionEvent.EType.selected));
                puzzleLevelGameRes.m_SwapSettings.m_TouchEffect.PlayPieceEffect(p, null, null, null);
			}
			else if( bUpdateFirstPiece )
			{	
				// Touching the already selected piece again finishes the move with one piece
				// selected.
				yield return StartCoroutine(MatchThree_crFinishMove());
				m_InputQueue.Clear();
			}
			else if( bSecondPiece )
			{
				selectedList.Add( p );
				// The touch info decides whether the two-piece selection is a valid move;
				// MatchThree_crFinishMove receives that through selectedList.
				selectedList.isValidMove = pTouchInfo.m_bValidMove;

				yield return StartCoroutine( MatchThree_crFinishMove() );

				m_InputQueue.Clear();
			}
        }// Loop for the input thread. 
    }

	/// <summary>
	/// Runs through a coroutine so the finishing move can span several frames.
	/// </summary>
	void MatchThree_TrySwipeInDirection( CRPair.eRelatives eDir )
	{
		StartCoroutine(crMatchThree_TrySwipeInDirection(eDir));
	}

    /// <summary>
    /// Indexed by gesture number; only the four swipes map to a real direction, and every other
    /// gesture maps to notAdjacent.
    /// </summary>
    private static CRPair.eRelatives[] m_GestureToDir = {
		/* 0 Undefined */		CRPair.eRelatives.notAdjacent,
		/* 1 Tap - PING */		CRPair.eRelatives.notAdjacent,
		/* 2 SwipeUp */			CRPair.eRelatives.top,
		/* 3 SwipeDown */		CRPair.eRelatives.bottom,
		/* 4 SwipeLeft */		CRPair.eRelatives.left,
		/* 5 SwipeRight */		CRPair.eRelatives.right,
		/* 6 Rotate */			CRPair.eRelatives.notAdjacent,
	};

	/// <summary>
	/// Does nothing without a first selected piece, or when the neighbouring spot in eDir is off
	/// the board. When the neighbour is not a valid piece, the current selection is left as it is.
	/// Otherwise the neighbour becomes the second piece, the move is finished, and queued input is
	/// dropped, the same way the touch path handles a second piece.
	/// </summary>
	IEnumerator crMatchThree_TrySwipeInDirection( CRPair.eRelatives eDir )
	{
		PuzzlePiece ppFirst = ( ( null != selectedList ) ? selectedList.first : null );
		if( ppFirst != null )
		{
			// The target is the first piece's coordinates plus the unit offset for eDir.
			CRPair crTo = ppFirst.coordinates + CRPair.GetRelative( eDir );
			BoardSpot bsInDirection = GetBoardSpot( crTo );
			if( bsInDirection == null )
			{
				yield break;
			}

			PuzzlePiece ppInDirection = bsInDirection.puzzlePiece;

			STouchInfo pTouchInfoInDirection;
			MatchThree_CalcTouchInfo( ppInDirection, selectedList.first, out pTouchInfoInDirection );
			if( pTouchInfoInDirection.m_bValidPiece )
			{
				m_pLastTouchInfo = pTouchInfoInDirection;

				selectedList.Add(ppInDirection);
				selectedList.isValidMove = pTouchInfoInDirection.m_bValidMove;

				yield return StartCoroutine( MatchThree_crFinishMove() );

				m_InputQueue.Clear();
			}
		}

		yield break;
	}
	#endregion
}
