using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The main map screen, the map state's object. It lays out each chapter's section (the
/// chapter's m_MapResource, whose MapPath waypoints hold the nodes), a node per level and per
/// viral gate, places the player's chef at the furthest level, and answers the nodes: a level
/// node picks the level and starts it (through the pregame popup when there is one), a gate node
/// opens the viral gate popup. Its HUD carries the live events' buttons (daily challenge, sale,
/// dynamic messages), which open their popups. One popup shows at a time.
/// </summary>
public class Map : MonoBehaviour, MapNode.MapNodeContext
{
	public enum EOutOfLivesFlowSource
	{
		Unknown,
		MapNode,
		PlayButton,
		ViralGate,
	}

	[Serializable]
	public class UIInfo
	{
		public string m_DynamicMessagePopup;
		public string m_DefaultDynamicMessageMapButton;
		public string m_PregamePopup;
		public string m_HeartsPopup;
		public string m_ViralGatePopup;
		public string m_MailboxPopup;
		// The popup of a sale that names none of its own.
		public string m_DynamicSalePopup;
	}

	public class MapWall
	{
		public bool m_IsLastSection;
	}

	/// <summary>
	/// A chapter's section of the map; its bottom and top are in m_Chapters' space.
	/// </summary>
	public class SectionData
	{
		public int nChapter;
		public int nFirstNode;
		public GameObject section;
		public MapPath path;
		public Vector3 vBottom;
		public Vector3 vTop;
		public MapWall mapWall = new MapWall();
	}

	/// <summary>
	/// The map's buttons bar: live-ops buttons are added to it.
	/// </summary>
	public class MapHUD : MonoBehaviour
	{
		public Transform m_ButtonParent;

		public GameObject AddButton(UIMapHUDDynamicButton pfButton)
		{
			if (pfButton == null)
			{
				return null;
			}
			return Prefabber.Build(pfButton.gameObject, m_ButtonParent != null ? m_ButtonParent : transform, true);
		}
	}

	public static Map Get { get; private set; }

	public static int m_NumMapNodeFacebookiconsBuilt = 0;

	public UIInfo m_UI = new UIInfo();
	public MapHUD m_pMapHUDComponent;
	public Transform m_Chapters;
	public GameObject m_NodePrefab;
	public GameObject m_ViralGateNodePrefab;
	public GameObject m_PlayerChef;
	// Sections further than this from the camera are switched off.
	public float m_ViewRange = 40f;
	// The height of a section without waypoints, and the gap above each section's last one.
	public float m_SectionHeight = 20f;

	public float m_fChefPos;
	public Vector3 m_vChefOffset = Vector3.zero;
	public bool m_ChefPositionValid;

	public List<MapParallaxObject> m_RegisteredMapParallaxObjects = new List<MapParallaxObject>();
	public LinkedList<SectionData> m_SectionsLoaded = new LinkedList<SectionData>();

	private List<MapNode> m_Nodes = new List<MapNode>();
	private MapNodePool m_NodePool;
	private GameObject m_Popup;
	private ZEventBank m_EventBank;
	private Vector3? m_vCameraStart;

	void Awake()
	{
		Get = this;
		if (m_Chapters == null)
		{
			m_Chapters = new GameObject("Chapters").transform;
			m_Chapters.SetParent(transform, false);
		}
		if (m_PlayerChef == null)
		{
			m_PlayerChef = new GameObject("PlayerChef");
			m_PlayerChef.transform.SetParent(transform, false);
		}
		m_NodePool = new MapNodePool(m_Chapters);
	}

	void OnEnable()
	{
		// The map's popup sits on the UI panel: it goes when the map's state ends, with the modal dialogs and
		// popups over the map (a gift left up is given as it goes), as the event map's do.
		m_EventBank = new ZEventBank(ZEventBank.Listener<UIMessageEvent>(OnUIMessageEvent), ZEventBank.Listener<GameStateEndingEvent>(e => destroyPopup(false, true)));
	}

	void OnDisable()
	{
		m_EventBank.RemoveAll();
	}

	void OnDestroy()
	{
		if (Get == this)
		{
			Get = null;
		}
		if (m_vCameraStart.HasValue && Camera.main != null)
		{
			Camera.main.transform.position = m_vCameraStart.Value;
		}
	}

	void Start()
	{
		AltMapStyle.instance.SetStyleSet(null);
		BuildSections();
		// The nodes mark the levels whose cutscenes are placed in the chapters (LevelCutscenes' forecast).
		LevelCutscenes.Get.BuildForcast();
		BuildNodes();

		Game game = Game.Get;
		// The main map plays on standard lives; an event's state (GameEventState) switched to its own.
		game.progressTracking.currentLifeType = ProgressTracking.LifeType.LifeType_Standard;
		int nMaxLevel = CalcMaxLevelIndex();
		// The map opens on the furthest level, where the chef stands: the play button starts it.
		game.SetSelected(LevelInfo.GetLevelInfo(nMaxLevel));
		m_fChefPos = game.puzzleLevelGame.GetLevelNodeIndex(nMaxLevel, false);
		m_PlayerChef.transform.position = CalcWorldPos(m_fChefPos, m_vChefOffset, out m_ChefPositionValid);
		CalcViewSections(true);
		CalcViewSections(false);
		// The map's camera handler scrolls the main camera within the sections, from the chef's node; the camera
		// goes back where it was when the map goes.
		CameraHandler cameraHandler = GetComponent<CameraHandler>();
		if (cameraHandler != null && Camera.main != null)
		{
			m_vCameraStart = Camera.main.transform.position;
			cameraHandler.UpdateYLimits(m_SectionsLoaded);
			cameraHandler.RestartPosition((int)m_fChefPos);
		}
		MapRewards.instance.CollectReached();
		BuildLiveOpsUI();

		// A puzzle that asked to be followed by another starts it straight from the map.
		QueuedPuzzle queued = PuzzleToPuzzleFlowManager.PopQueuedPuzzle();
		if (queued != null)
		{
			game.SetSelected(LevelInfo.GetLevelInfo(queued.nLevelIndex));
			if (queued.bViralGate)
			{
				ShowViralGatePopup();
			}
			else
			{
				TryPlaySelected(EOutOfLivesFlowSource.Unknown);
			}
		}
	}

	/// <summary>
	/// The live events' parts of the map: the active daily challenge's button and, the first time,
	/// its launch popup; the current sale's button; the dynamic messages' buttons.
	/// </summary>
	private void BuildLiveOpsUI()
	{
		DailyChallengeEvent dce = DailyChallengeEventManager.instance != null ? DailyChallengeEventManager.instance.m_ActiveEvent : null;
		if (dce != null)
		{
			AddHUDButton(dce.m_sMapButtonPrefab);
			if (!dce.m_bHasSeenLaunchPopup && showPopup(Prefabber.LoadGameObject(dce.m_sLaunchPopupPrefab), false, "DailyChallengeLaunchPopup"))
			{
				dce.m_bHasSeenLaunchPopup = true;
				dce.SaveDailyChallengeEventProgress();
			}
		}

		DynamicSaleSystem.Sale oSale = DynamicSaleSystem.instance != null ? DynamicSaleSystem.instance.GetCurrentAvailableSale() : null;
		GameObject saleButton = oSale != null ? AddHUDButton(oSale.ButtonPrefabName) : null;
		if (saleButton != null)
		{
			saleButton.GetComponent<UIDynamicSaleMapButton>().Setup(oSale);
		}

		if (DynamicMessagingSystem.instance != null)
		{
			DynamicMessagingSystem.instance.BuildMapButtons();
		}
	}

	private GameObject AddHUDButton(string sPrefab)
	{
		GameObject pfButton = string.IsNullOrEmpty(sPrefab) ? null : Prefabber.LoadGameObject(sPrefab);
		return pfButton != null ? m_pMapHUDComponent.AddButton(pfButton.GetComponent<UIMapHUDDynamicButton>()) : null;
	}

	// The current sale's popup (the sale's own, else the map's), set up for the sale.
	private void ShowDynamicSalePopup()
	{
		DynamicSaleSystem.Sale oSale = DynamicSaleSystem.instance.GetCurrentAvailableSale();
		if (oSale == null)
		{
			return;
		}
		GameObject pfPopup = Prefabber.LoadGameObject(string.IsNullOrEmpty(oSale.PrefabName) ? m_UI.m_DynamicSalePopup : oSale.PrefabName);
		if (showPopup(pfPopup, false, "DynamicSalePopup", true))
		{
			m_Popup.GetComponent<UIDynamicSalePopup>().Setup(oSale, "map");
		}
	}

	private int CalcMaxLevelIndex()
	{
		ProgressTracking.Level maxLevel = Game.Get.progressTracking.maxLevel;
		return (maxLevel != null && maxLevel.levelInfo != null) ? maxLevel.levelInfo.levelIndex : 0;
	}

	private void BuildSections()
	{
		PuzzleLevelGame levelGame = Game.Get.puzzleLevelGame;
		float fBottom = 0f;
		int nFirstNode = 0;
		for (int c = 0; c < levelGame.m_Chapters.Count; c++)
		{
			PuzzleLevelSet chapter = levelGame.m_Chapters[c];
			SectionData data = new SectionData();
			data.nChapter = c;
			data.nFirstNode = nFirstNode;

			GameObject pfSection = Prefabber.LoadGameObject(chapter.m_MapResource);
			data.section = pfSection != null ? Prefabber.Build(pfSection, m_Chapters, true) : new GameObject();
			data.section.name = "Chapter" + (c + 1);
			data.section.transform.SetParent(m_Chapters, false);
			data.section.transform.localPosition = new Vector3(0f, fBottom, 0f);
			data.path = data.section.GetComponentInChildren<MapPath>();

			float fHeight = m_SectionHeight;
			if (data.path != null && data.path.orderedTrans.Count > 0)
			{
				List<Transform> points = data.path.orderedTrans;
				fHeight = m_Chapters.InverseTransformPoint(points[points.Count - 1].position).y - fBottom + m_SectionHeight;
			}
			data.vBottom = new Vector3(0f, fBottom, 0f);
			data.vTop = new Vector3(0f, fBottom + fHeight, 0f);
			data.mapWall.m_IsLastSection = c == levelGame.m_Chapters.Count - 1;
			m_SectionsLoaded.AddLast(data);

			fBottom += fHeight;
			nFirstNode += chapter.nodeCount;
		}
	}

	private void BuildNodes()
	{
		PuzzleLevelGame levelGame = Game.Get.puzzleLevelGame;
		foreach (SectionData data in m_SectionsLoaded)
		{
			PuzzleLevelSet chapter = levelGame.m_Chapters[data.nChapter];
			for (int i = 0; i < chapter.nodeCount; i++)
			{
				int nNode = data.nFirstNode + i;
				bool bGate = levelGame.IsNodeViralGate(nNode);
				GameObject prefab = bGate && m_ViralGateNodePrefab != null ? m_ViralGateNodePrefab : m_NodePrefab;
				Transform tAt = (data.path != null && i < data.path.orderedTrans.Count) ? data.path.orderedTrans[i] : data.section.transform;
				MapNode node = m_NodePool.GetNode(prefab, tAt);
				node.Set(this, levelGame.GetNodeLevelIndex(nNode), bGate, true, null);
				m_Nodes.Add(node);
			}
		}
	}

	public MapNode GetNode(int nNode)
	{
		return nNode >= 0 && nNode < m_Nodes.Count ? m_Nodes[nNode] : null;
	}

	/// <summary>
	/// The world position at a place along the map's nodes; valid when that node's section is
	/// loaded.
	/// </summary>
	public Vector3 CalcWorldPos(float fNodePos, Vector3 vOffset, out bool bValid)
	{
		foreach (SectionData data in m_SectionsLoaded)
		{
			int nNodes = Game.Get.puzzleLevelGame.m_Chapters[data.nChapter].nodeCount;
			if (fNodePos < data.nFirstNode + nNodes || data.mapWall.m_IsLastSection)
			{
				bValid = data.section != null;
				if (data.path == null)
				{
					return m_Chapters.TransformPoint(data.vBottom) + vOffset;
				}
				return data.path.CalcWorldPos(fNodePos - data.nFirstNode, vOffset, false);
			}
		}
		bValid = false;
		return transform.position + vOffset;
	}

	public float GetYWorldPosRelativeToNode(int nNode)
	{
		bool bValid;
		return CalcWorldPos(nNode, Vector3.zero, out bValid).y;
	}

	/// <summary>
	/// Switches sections on near the camera and off away from it, after the camera moved up or
	/// down; with no camera every section stays on.
	/// </summary>
	public void CalcViewSections(bool bUp)
	{
		Camera cam = Camera.main;
		if (cam == null)
		{
			return;
		}
		float fCamY = cam.transform.position.y;
		// Moving up, the sections above come into view first; moving down, those below.
		LinkedListNode<SectionData> it = bUp ? m_SectionsLoaded.Last : m_SectionsLoaded.First;
		for (; it != null; it = bUp ? it.Previous : it.Next)
		{
			SectionData data = it.Value;
			float fBottom = m_Chapters.TransformPoint(data.vBottom).y;
			float fTop = m_Chapters.TransformPoint(data.vTop).y;
			bool bInView = fTop >= fCamY - m_ViewRange && fBottom <= fCamY + m_ViewRange;
			if (data.section != null && data.section.activeSelf != bInView)
			{
				data.section.SetActive(bInView);
			}
		}
	}

	// MapNode.MapNodeContext

	public bool MapNodeProgressCallback(int nLevel, out PuzzleLevel.CollectibleRequirement.CTypes type, out bool bLocked, out int nStars)
	{
		LevelInfo levelInfo = LevelInfo.GetLevelInfo(nLevel);
		PuzzleLevel puzzleLevel = levelInfo != null ? levelInfo.puzzleLevel : null;
		type = puzzleLevel != null ? puzzleLevel.m_CollectibleInfo.m_Type : default(PuzzleLevel.CollectibleRequirement.CTypes);
		bLocked = nLevel > CalcMaxLevelIndex();
		ProgressTracking.Level level = Game.Get.progressTracking.GetLevel(nLevel);
		nStars = level != null ? level.progress.stars : 0;
		return levelInfo != null;
	}

	// Friends' places on the map come from the friends server (zFriendFlixFriendDataManager.crSyncFriends).
	public bool MapNodeFriendProgressCallback(int nLevelIndex, out zUser friend, out bool bMultiple)
	{
		return zFriendFlixFriendDataManager.instance.FindFriendAtLevel(nLevelIndex, out friend, out bMultiple);
	}

	public bool MapNodeHasCharacteristic(int nLevelIndex, MapNode.NodeCharacteristic characteristic)
	{
		LevelInfo levelInfo = LevelInfo.GetLevelInfo(nLevelIndex);
		if (levelInfo == null)
		{
			return false;
		}
		switch (characteristic)
		{
			case MapNode.NodeCharacteristic.hard:
				return levelInfo.puzzleLevel != null && levelInfo.puzzleLevel.m_Hard;
			case MapNode.NodeCharacteristic.explosive:
				return levelInfo.puzzleLevel != null && levelInfo.puzzleLevel.m_Explosive;
			case MapNode.NodeCharacteristic.cutscene:
				return LevelCutscenes.Get != null && LevelCutscenes.Get.ForcastHasCutscene(levelInfo.levelSetIndex, levelInfo.levelIndexWithinSet + 1);
			case MapNode.NodeCharacteristic.character_unlock:
				return LevelCutscenes.Get != null && LevelCutscenes.Get.ForcastHasCharacter(levelInfo.levelSetIndex, levelInfo.levelIndexWithinSet + 1);
			case MapNode.NodeCharacteristic.reward_unlock:
				foreach (LevelMapReward reward in MapRewards.instance.m_LevelRewards)
				{
					if (reward.GetRewardLevel() == levelInfo.level && !reward.isCollected())
					{
						return true;
					}
				}
				return false;
		}
		return false;
	}

	// Buttons

	private void OnUIMessageEvent(UIMessageEvent e)
	{
		if (e.buttonZ == null)
		{
			return;
		}
		Game game = Game.Get;
		switch (e.buttonZ.m_ClickCommand)
		{
			case "map point":
				game.SetSelected(LevelInfo.GetLevelInfo(e.buttonZ.m_IntData));
				GameObject pfPregame = string.IsNullOrEmpty(m_UI.m_PregamePopup) ? null : Prefabber.LoadGameObject(m_UI.m_PregamePopup);
				if (pfPregame != null && !game.progressTracking.life.outOfLives)
				{
					showPopup(pfPregame, false, "PregamePopup", true);
				}
				else
				{
					TryPlaySelected(EOutOfLivesFlowSource.MapNode);
				}
				break;
			case "play":
				TryPlaySelected(EOutOfLivesFlowSource.PlayButton);
				break;
			case "showchefshop":
				ZEventSystem.Raise(new RequestRemoveCoinStoreEvent());
				ZEventSystem.Raise(new GameRequestStateEvent(Game.eStates.chefshop, Game.eStates.map));
				break;
			case "gameevent":
				ZEventSystem.Raise(new GameRequestStateEvent(Game.eStates.gameevent, Game.eStates.map));
				break;
			case "connect":
				ZEventSystem.Raise(new GameRequestStateEvent(Game.eStates.login, Game.eStates.map));
				break;
			case "mailbox":
				GameObject pfMailbox = string.IsNullOrEmpty(m_UI.m_MailboxPopup) ? null : Prefabber.LoadGameObject(m_UI.m_MailboxPopup);
				showPopup(pfMailbox, false, "Mailbox", true);
				break;
			case "dailychallenge":
				e.buttonZ.GetComponent<UIDailyChallengeEventMapButton>().OnButtonClicked();
				break;
			case "dailychallenge collect":
				m_Popup.GetComponentInChildren<UIDailyChallengeEventMapInfoPopup>().OnCollectButtonClicked();
				break;
			case "dynamic sale":
				ShowDynamicSalePopup();
				break;
			case "dynamic message":
				DynamicMessagingSystem.instance.ShowDynamicMessagePopupExternal(DynamicMessagingSystem.instance.GetMessage(e.buttonZ.m_StringData));
				break;
			case "map viral gate":
				game.SetSelected(LevelInfo.GetLevelInfo(e.buttonZ.m_IntData));
				ShowViralGatePopup();
				break;
			case "backbutton":
			case "cancel":
				if (m_Popup != null)
				{
					destroyPopup(true);
				}
				break;
		}
	}

	private void TryPlaySelected(EOutOfLivesFlowSource source)
	{
		Game game = Game.Get;
		if (game.selected == null)
		{
			return;
		}
		if (game.progressTracking.life.outOfLives)
		{
			showHeartsPopup(true, source);
			return;
		}
		destroyPopup(false);
		game.RequestPuzzleState(null);
	}

	// Popups

	public bool isShowingPopup
	{
		get { return m_Popup != null; }
	}

	/// <summary>
	/// Shows a popup over the map; with another already up it shows only when bReplace.
	/// </summary>
	public bool showPopup(GameObject pfPopup, bool bModal = false, string sName = "", bool bReplace = false)
	{
		if (pfPopup == null)
		{
			return false;
		}
		if (m_Popup != null)
		{
			if (!bReplace)
			{
				return false;
			}
			destroyPopup(false);
		}
		m_Popup = bModal ? UIGlobal.instance.showModalDialog(pfPopup) : UIPrefabber.Build(pfPopup);
		if (m_Popup != null && !string.IsNullOrEmpty(sName))
		{
			m_Popup.name = sName;
		}
		// On the popup stack, the map's popup is the top popup the screens over it look for.
		UIGlobal.instance.pushPopup(m_Popup, false);
		return m_Popup != null;
	}

	/// <summary>
	/// Takes the map's popup down; bAll also closes the modal dialogs and popups above the map.
	/// </summary>
	public void destroyPopup(bool bAnimate, bool bAll = false)
	{
		if (m_Popup != null)
		{
			ZDestroy.Destroy(m_Popup);
			m_Popup = null;
		}
		if (bAll)
		{
			UIGlobal.instance.destroyModalsAndPopups();
		}
	}

	public void showHeartsPopup(bool bReplace, EOutOfLivesFlowSource source)
	{
		GameObject pfHearts = string.IsNullOrEmpty(m_UI.m_HeartsPopup) ? null : Prefabber.LoadGameObject(m_UI.m_HeartsPopup);
		showPopup(pfHearts, false, "HeartsPopup", bReplace);
	}

	public void ShowViralGatePopup()
	{
		GameObject pfGate = string.IsNullOrEmpty(m_UI.m_ViralGatePopup) ? null : Prefabber.LoadGameObject(m_UI.m_ViralGatePopup);
		showPopup(pfGate, false, "ViralGatePopup", true);
	}

	/// <summary>
	/// Takes down the daily challenge's map button and its info popup.
	/// </summary>
	public void DestroyDailyChallengeUI()
	{
		if (m_pMapHUDComponent != null)
		{
			foreach (UIDailyChallengeEventMapButton button in m_pMapHUDComponent.GetComponentsInChildren<UIDailyChallengeEventMapButton>(true))
			{
				ZDestroy.Destroy(button.gameObject);
			}
		}
		if (m_Popup != null && m_Popup.GetComponentInChildren<UIDailyChallengeEventMapInfoPopup>(true) != null)
		{
			destroyPopup(false);
		}
	}
}
