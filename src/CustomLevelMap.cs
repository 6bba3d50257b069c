using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// This script is driven by CustomLevelProgression.cs
/// </summary>

/// <summary>
/// NOTE:  To design a node map for any event that uses this:
/// 1) Create a blank gameobject
/// 2) Add a MapPath component to it
/// 3) Add the desired map_waypoint as children to the Blank gameobject
/// 4) Take the MapPath component, and fill it out the appropriate info
///  NOTE:  Main thing to change,  in the Editor, is the ForCount - this should be equal to the 
///  number of levels.
/// 5) Add the new BlankGameobject to the MapPaths array in this script

/// (Note:  To make a multi-pathed map, add multiple maps like this, and make sure the
/// telltale m_ForCount is correct in each entry in MapPath.cs
/// </summary>
public class CustomLevelMap : MonoBehaviour, MapNode.MapNodeContext
{
    [Header("Levels")]
    public List<MapPath> m_MapPaths; // [0] is main 
    MapPath m_SelectedMapPath;
    /// <summary>
    /// Chooses the path once and caches it. It is the first path whose m_ForCount equals the number
    /// of levels, and First() throws if no path matches. In multi-path mode BuildNodes assigns the
    /// cached path directly, so this lookup is skipped.
    /// </summary>
    public MapPath m_MapPath { get { return m_SelectedMapPath = (m_SelectedMapPath == null ? m_MapPaths.Where(p => p.m_ForCount == m_Progression.levelList.Count).First() : m_SelectedMapPath); } }

    public bool m_MultiplePaths;        // if true, means we want to use all the other paths for a mult

    public int m_CurrentGoal;           // for chef traveling stuffs

    CustomLevelProgression m_Progression;   // updated in Setup()
    GameEventProgress      m_EventProgress;
    List<LevelProgress>    m_LevelProgress;       // updated in Setup()

    CustomRewards              m_Rewards;           // updated in Setup()
    List<RewardProgress>       m_RewardProgress;    // updated in Setup()

    [Header("Chef")]
    public GameObject m_ChefObject;
    public Vector3 m_ChefOffset;
    public float m_ChefWalkSpeed = 0.5f;
    public float m_CurrChefPos;
    public int m_CurrChefNode;
    public int m_NextChefNode;

    [Header("Rewards")]
    public float m_DelayRewardOpening;
    public GameObject m_MapRewardNodes;       // used to open rewards after the chef walks up
    List<CustomLevelMapReward> m_MapRewardList; // built using m_MapRewardNodes info

    [Header("Unlock Nodes")]
    public float m_PreUnlockFXDelay = 0.5f;
    public float m_PreUnlockPresDelay;
    public float m_PreUnlockDelay;

    [Header("Lock Nodes")]
    public float m_MapNodeDisableTime;
    public Chef.eParams m_AfterRewardCollectedAnimation;
    public float m_WaitAfterCollectionPopup = 1f;
    public Chef.eParams m_AfterLoseAnimation;
    public float m_WaitAfterLostEvent = 1f;

    public GameObject m_CurrentLevelEffect;
    List<GameObject> m_CurrentLevelEffectInstance = new List<GameObject>();

    [Header("Overrides")]
    public GameObject m_UnlockEffect;

    [Header("UI")]  public GameObject m_MapButton;   // which button type to create when building the levels on the map
    string m_uiOutOfLivesPopupPath;
    string m_uiPregameScreenPath;
    GameObject m_uiTreasurePopupPrefab;

    float m_fStartTime;         // so we can delay showing rewards for popup

    PuzzleContext m_PuzzleContext;

    bool m_bHoldForPresentation = false; //used to stop the state from returning control to map when presentation's in progress

    ZEventBank m_EventBank;
    private MapNodePool m_MapNodePool;

    // Use this for initialization
    private void Awake()
    {
        // The pool is created in Awake so it exists before Setup builds the nodes.
        m_MapNodePool = new MapNodePool(transform);
    }
    void Start()
    {
        // start a time so we give some slop for moving back from the puzzle state and clicking on the nodes
        m_fStartTime = Time.time;
    }

    void OnEnable()
    {
        ZEventSystem.Raise(new EnterMapEvent());
        m_EventBank = new ZEventBank(
            ZEventBank.Listener<UIMessageEvent>(OnUIMessageEvent),
            ZEventBank.Listener<RefillMapHearts>(OnRefillMapHearts)
        );
    }

    void OnDisable()
    {
        // Pairs with OnEnable. Effects and listeners are dropped on disable and the listeners come
        // back on the next enable.
        for (int i = 0; i < m_CurrentLevelEffectInstance.Count; ++i)
        {
            if (m_CurrentLevelEffectInstance[i] != null)
            {
                ZDestroy.Destroy(m_CurrentLevelEffectInstance[i]);
            }
        }
        m_CurrentLevelEffectInstance.Clear();

        m_EventBank.RemoveAll();
    }


    void SetupEffectInstances(MapPath mapPath, int nNode)
    {
        if (m_CurrentLevelEffect == null)
            return;

        // Maps a MapPath reference to its index in m_MapPaths. A path not in the list gets no
        // effect.
        for (int i = 0; i < m_MapPaths.Count; ++i)
        {
            if (mapPath == m_MapPaths[i])
            {
                SetupEffectInstances(i, nNode);
            }
        }
    }

    void SetupEffectInstances(int nMapPath, int nNode)
    {
        if (m_CurrentLevelEffect == null)
            return;

        // Pads the list with nulls so index nMapPath exists. Each path keeps at most one effect
        // instance, and the old one is destroyed before a new one is built.
        if (m_CurrentLevelEffectInstance.Count < nMapPath + 1)
        {
            for (int i = m_CurrentLevelEffectInstance.Count; i < nMapPath + 1; ++i)
            {
                m_CurrentLevelEffectInstance.Add(null);
            }
        }

        if (m_CurrentLevelEffectInstance[nMapPath] != null)
        {
            ZDestroy.Destroy(m_CurrentLevelEffectInstance[nMapPath]);
        }
        MapPath mapPath = m_MapPaths[nMapPath];

        Vector3 currentLevelPos = mapPath.CalcWorldPos(nNode, Vector3.zero, true);

        m_CurrentLevelEffectInstance[nMapPath] = Prefabber.Build(m_CurrentLevelEffect, gameObject.transform, true, false);
        m_CurrentLevelEffectInstance[nMapPath].transform.position = currentLevelPos;
    }

    public void Setup(PuzzleContext context, CustomLevelProgression progression, CustomRewards rewards, GameEventProgress eventProgress, 
                      List<RewardProgress> rewardProgress, string outOfLivesPopupPath, string sPregameScreenPath, GameObject treasurePopupPrefab)
    {
        m_PuzzleContext = context;
        m_Progression = progression;
        m_Rewards = rewards;
        m_EventProgress = eventProgress;
        m_LevelProgress = eventProgress.levels;
        m_RewardProgress = rewardProgress;
        m_uiOutOfLivesPopupPath = outOfLivesPopupPath;
        m_uiTreasurePopupPrefab = treasurePopupPrefab;
        m_uiPregameScreenPath = sPregameScreenPath;

        BuildNodes();
        BuildRewards();
        BuildChef();
    }

    public void ResetMap()
    {
        List<LevelProgress> lpList = m_LevelProgress;

        // Only multi-path maps rebuild node state here. Single-path maps just raise the restart
        // event below.
        if(m_MultiplePaths)
        {
            int nIntChef = 0;
            int nPathIndex = -1;        // this is the overall path count
            int nOldDisplay = 0;        // gets subtracted from m_Progression.levelList[nIndex].levelIndex to calc proper display #'s
            foreach (MapPath mapPath in m_MapPaths)
            {
                mapPath.CalcOrderedPoints(mapPath.orderedTrans, false);
                ++nPathIndex;

                foreach (Transform trans in mapPath.orderedTrans)
                {
                    MapNode mapNodeNew = trans.GetComponentInChildren<MapNode>();
                    if (mapNodeNew != null)
                    {
                        // Every node is locked first. Only unfinished, unlocked nodes then replay
                        // the unlock sequence.
                        mapNodeNew.SetState(MapNode.eState.locked);
                        CustomLevelInfo levelInfo = m_Progression.levelList[nIntChef];
                        m_Progression.levelList[nIntChef].levelPathIndex = nPathIndex;
                        // Display numbers restart at 1 on each path. If path 0 has 5 levels,
                        // global level 5 is shown as 5 - 5 + 1 = 1.
                        levelInfo.levelIndexDisplay = nIntChef - nOldDisplay + 1;
                        


                        bool bLocked = !m_Progression.CalcIsUnlocked(nIntChef, lpList);
                        bool bFinished = lpList[nIntChef].stars > 0;
                        mapNodeNew.Set(this, nIntChef, false, true, levelInfo.levelIndexDisplay.ToString());

                        if (bFinished == false)
                        {
                            if (bLocked == false)
                            {
                                StartCoroutine(crSetNodeState(mapNodeNew, nIntChef));
                            }
                        }
                    }
                    // Counts every ordered transform, with or without a MapNode, so nIntChef stays
                    // aligned with levelList.
                    ++nIntChef;
                }
                nOldDisplay = nIntChef;
            }
        }

        // Raised in both single- and multi-path modes so other listeners can reset their own
        // state.
        ZEventSystem.Raise(new GameEventStateRestartedEvent());     // anyone that wants to reset otherwise after this
    }

    void OnUIMessageEvent(UIMessageEvent e)
    {
        ProcessMessage(e.buttonZ.m_ClickCommand, e.buttonZ.m_IntData, e.buttonZ.m_ButtonLocation);
    }

    // processes the click messages
    void ProcessMessage(string m, int nData=0,string sButtonLocation="" )
    {
        switch (m)
        {
            case "map point":
                
                if (ShowingPopup())
                    return;

                // make sure not reward nodes showing, if are, don't allow it to play a level for another 
                // node or event
                for (int i = 0; i < m_Rewards.rewardList.Count; ++i)
                {
                    // Map clicks are refused while any reward is unlocked but not yet collected,
                    // so its popup can open first.
                    bool bUnLocked = m_Rewards.CalcIsRewardUnlocked(i, m_LevelProgress);
                    bool bCollected = m_RewardProgress[i].collected;
                    if (bUnLocked && !bCollected)
                    {   // we have rewards showing, don't allow clicking for a while
                        return;
                    }
                }

                if (m_EventProgress.needsReset) // we have completed the event and are now only waiting for the level completed anim to finish..
                {
                    return;
                }

                if (m_bHoldForPresentation)
                {
                    return; // we have flagged that there is a 'presentation' sequence just completed that we should be waiting for. You know what this means!!!
                }
                ProgressTracking pt = Game.Get.progressTracking;
                if (pt.life.outOfLives == true)
                {
                    if(m_uiOutOfLivesPopupPath!=null)
                    {
                        ShowPopup(m_uiOutOfLivesPopupPath);
                    }
                }
                else
                {
                    int nLevelNum = nData;
                    CustomLevelInfo levelInfo = m_Progression.levelList[nLevelNum];

                    // The chosen level is put on the context before the pregame popup or "play",
                    // so the puzzle state starts that level.
                    m_PuzzleContext.activeCustomLevelInfo = levelInfo;
                    Game.Get.puzzleContext = m_PuzzleContext;

                    bool bLevelAttempted = m_LevelProgress[nLevelNum].stars > 0;

                    GameEvent current = GameEventManager.@get.activeEvent;
                    if (current != null)
                    {
                        if (bLevelAttempted == false || GameEventManager.@get.activeEvent.m_Data.m_CanReplayLevels) // only pop the play button the first time
                                                                                          // through the level
                        {
                            if (string.IsNullOrEmpty(m_uiPregameScreenPath) == false)
                            {
                                ShowPopup(m_uiPregameScreenPath);
                                // Leaves the switch. Without a pregame screen the level starts
                                // directly through "play".
                                break;
                            }
                            else
                                ProcessMessage("play");
                        }
                    }
                }
                break;

            case "play":
                if(GameEventManager.@get.activeEvent.m_CustomPurchases)
                    GameEventManager.@get.activeEvent.m_CustomPurchases.ApplyPurchases("guru"); // for purchases that are tied to a level, acquire these at time of game-play
                
                zAudioController.Play("SelectPlay");

                // don't let level select popups linger
                UIGlobal.instance.destroyModalsAndPopups();

                Game.Get.RequestPuzzleState(m_PuzzleContext);
                break;

            case "clicktreasurechest": // this is opening the chest with the stars

                if (ShowingPopup())
                {
                    return;
                }


                // true includes inactive chests, so nData indexes hidden and shown chests alike.
                // The first click activates a chest, and later clicks toggle its contents.
                UIPurchaseContentsList[] components = m_MapRewardNodes.GetComponentsInChildren<UIPurchaseContentsList>(true);

                if (components.Length > nData)
                {
                    // if you pop a reward chest before it's time,
                    // this shows the reward chest it contents-pop message
                    if (components[nData].gameObject.activeSelf)
                    {
                        Animator a = components[nData].gameObject.GetComponentInChildren<Animator>();

                        // we will trigger the BankItemAnimParent animator so we can target it's children
                        // to animate the contents listed on the animator clips..dont use the Unity Animations
                        AnimatorStateInfo stateinfo = a.GetCurrentAnimatorStateInfo(0);
                        // Toggles between show and hide. A click while the animator is in any
                        // other state does nothing.
                        if (stateinfo.IsName("Complete"))
                        {
                            a.Play("BankItemAnimParent_Show");
                        }
                        else if (a.GetCurrentAnimatorStateInfo(0).IsName("BankItemAnimParent_Show"))
                        {
                            a.Play("BankItemAnimParent_Hide");
                        }
                    }
                    else
                    {
                        components[nData].gameObject.SetActive(true);
                    }
                }
                break;
        }
    }

    void OnRefillMapHearts(RefillMapHearts e)
    {
        // Refilled hearts reopen the pregame popup for the chef's next node, but only when a
        // pregame screen is set. As at the end of crMoveChefToNode, the target of a walk on a
        // multi-path map is local to its path and is turned back into a level index.
        if(string.IsNullOrEmpty(m_uiPregameScreenPath) == false)
        {
            ProcessMessage("map point", (m_MultiplePaths && m_CurrChefNode != m_NextChefNode) ? 1 + m_CurrentGoal - (m_MapPath.m_ForCount - m_NextChefNode) : m_NextChefNode);
        }


    }

    // a delegate used to build a map symbol.
    // based on the passed in information, whether the levels before it have been
    // completed, a different symbol can be used
    public void BuildNodes()
    {
        bool bNeedsReset = m_EventProgress.needsReset;
        List<LevelProgress> lpList = m_LevelProgress;

        if(m_MultiplePaths)
        {
            int nNodeCount = 0;
            int nPathCount = -1;        // overall path count
            int nLastPathWithProgress = -1;     // this lets us know the currentMapPath
            int nOldDisplay = 0;                // subtract from m_Progression.levelList[nIndex].levelIndex to calc proper display #'s
            // m_SelectedMapPath ends as the last path that holds a finished level, or path 0 if
            // none is finished.
            m_SelectedMapPath = m_MapPaths[0];  // it will keep incrementing it until it has a reference to the proper one
            // Stays -1 when nothing is finished, or when no unfinished node follows a finished one
            // on that path. Otherwise it ends as the global index of the last unfinished node met
            // on that path. BuildChef treats -1 as "no chef walk".
            m_CurrentGoal = -1;                  // will increment until it has the last points indexed across the multiple paths
            foreach (MapPath mapPath in m_MapPaths)
            {
                mapPath.CalcOrderedPoints(mapPath.orderedTrans, false);

                ++nPathCount;
                foreach (Transform nodeTrans in mapPath.orderedTrans)
                {
                    MapNode mn = m_MapNodePool.GetNode(m_MapButton, nodeTrans);
                    // Pooled nodes can carry a rotation, so it is reset before use.
                    mn.transform.rotation = Quaternion.identity;

                    MapNode node = mn.GetComponent<MapNode>();

                    CustomLevelInfo levelInfo = m_Progression.levelList[nNodeCount];
                    m_Progression.levelList[nNodeCount].levelPathIndex = nPathCount;
                    bool bLocked = !m_Progression.CalcIsUnlocked(nNodeCount, lpList);
                    bool bFinished = lpList[nNodeCount].stars > 0;
                    // Same per-path numbering as ResetMap. For example, global 7 after a 5-level
                    // path is shown as 3.
                    levelInfo.levelIndexDisplay = nNodeCount - nOldDisplay + 1;
                    node.Set(this, nNodeCount, false, true, levelInfo.levelIndexDisplay.ToString());

                    if (bFinished == false)
                    {
                        if (bLocked == false)
                        {
                            // While a reset is pending, no unlock animation starts, because
                            // TryFailGame will relock the map.
                            if (!bNeedsReset)
                                StartCoroutine(crSetNodeState(node, nNodeCount));
                        }
                    }

                    if (bFinished)
                    {
                        nLastPathWithProgress = nPathCount;
                        m_SelectedMapPath = m_MapPaths[nPathCount];
                    }
                    else
                    {
                        if (nPathCount == nLastPathWithProgress)
                            m_CurrentGoal = nNodeCount;
                    }
                    ++nNodeCount;
                }
                nOldDisplay = nNodeCount;
            }
        }
        else
        {
            // now main path..full list now, "m_CurrentGoal" is level goal, change if we are only doing partial list
            
            m_CurrentGoal = m_Progression.levelList.Count - 1;
            
            m_MapPath.CalcOrderedPoints(m_MapPath.orderedTrans, false);

            int nIndex = 0;
            foreach (Transform nodeTrans in m_MapPath.orderedTrans)
            {
                MapNode mn = m_MapNodePool.GetNode(m_MapButton, nodeTrans);
                mn.transform.rotation = Quaternion.identity;
                MapNode node = mn.GetComponent<MapNode>();

                CustomLevelInfo levelInfo = m_Progression.levelList[nIndex];
                bool bLocked = !m_Progression.CalcIsUnlocked(nIndex, lpList);
                bool bFinished = lpList[nIndex].stars > 0;

                node.Set(this, nIndex, false, true, levelInfo.levelIndexDisplay.ToString());

                if (bFinished == false)
                {
                    if (bLocked == false)
                    {
                        if (!bNeedsReset)
                            StartCoroutine(crSetNodeState(node, nIndex));
                    }
                }

                ++nIndex;
            }
        }
    }


    public bool MapNodeProgressCallback(int nLevelIndex, out PuzzleLevel.CollectibleRequirement.CTypes type, out bool bLocked, out int nStars)
    {
        List<LevelProgress> lpList = m_LevelProgress;

        CustomLevelInfo ci = m_Progression.levelList[nLevelIndex];
        LevelProgress lp = lpList[nLevelIndex];

        // we have saved progress if player ever plays a level, but the level before that has
        // finished before this level has.  Lock them out of this level, otherwise they 
        // would be able to play it and what could it possibly benefit them to mess it up?  More
        // importantly,  the display of any unfinished levels would be screwed up and messed up
        // for new players.  :)

        bLocked = !m_Progression.CalcIsUnlocked(nLevelIndex, lpList);
        nStars = lp.stars;
        type = ci.type;
        return true;
    }

    public bool MapNodeFriendProgressCallback(int nLevelIndex, out zUser friend, out bool bMultiple)
    {
        friend = null;
        bMultiple = false;

        // Calculate which level has a highest score via any level events (if more than one, which takes highest score)
        GameEvent currentEvent = GameEventManager.@get.availableEvent;
        // The lookup uses nLevelIndex - 1. A null result means no friend is shown on this node.
        CustomFriendLevelProgress levelProgress = currentEvent.GetLevelProgress(nLevelIndex - 1);
        if (levelProgress == null)
        {
            return false;
        }

        friend = levelProgress.user;

        bMultiple = levelProgress.multipleUsersOnThisLevel;
        return true;
    }

    public bool MapNodeHasCharacteristic(int nLevelIndex, MapNode.NodeCharacteristic characteristic)
    {
        // don't display characteristics for this event if we shut them off in the blueprints...
        if (m_PuzzleContext.activeEvent != null
            && !m_PuzzleContext.activeEvent.m_Data.m_EnableNodeIcons)
        {
            return false;
        }

        // An index past the level list gives null, which reads as "no characteristic".
        CustomLevelInfo ci = m_Progression.levelList.Count <= nLevelIndex ? null : m_Progression.levelList[nLevelIndex];
        switch (characteristic)
        {
            case MapNode.NodeCharacteristic.explosive:
                return ci == null ? false : ci.explosive;

            case MapNode.NodeCharacteristic.hard:
                return ci == null ? false : ci.hardLevel;

            case MapNode.NodeCharacteristic.reward_unlock:
                return false;

            case MapNode.NodeCharacteristic.cutscene:
                return false;

            case MapNode.NodeCharacteristic.character_unlock:
                return false;
        }

        return false;
    }

    IEnumerator crSetNodeState(MapNode mapNode, int nLevel)
    {
        if (m_UnlockEffect != null)
        {
            mapNode.m_UnlockEffect = m_UnlockEffect;
        }

        mapNode.SetState(MapNode.eState.locked);
        yield return new WaitForSeconds(m_PreUnlockFXDelay); 
        mapNode.SetState(MapNode.eState.fx);
        yield return new WaitForSeconds(m_PreUnlockPresDelay);
        ZEventSystem.Raise(new PuzzlePresentationEvent(PuzzlePresentationEvent.types.LevelUnlock, true));
        yield return new WaitForSeconds(m_PreUnlockDelay);
        // Sequence: locked, then fx, then the unlock presentation event, then unlocked. Each step
        // waits its own delay.
        mapNode.SetState(MapNode.eState.unlocked);
    }

    void BuildRewards() // called on Start() above
    {
        if (m_Rewards == null)
            return;

        m_MapRewardList = new List<CustomLevelMapReward>();

        List<RewardProgress> rewardProgressList = m_RewardProgress;

        CustomLevelMapReward[] list = m_MapRewardNodes.GetComponentsInChildren<CustomLevelMapReward>(true);

        foreach (CustomLevelMapReward clmr in list)
        {
            string sID = clmr.rewardID;
            if (string.IsNullOrEmpty(clmr.treasurePrefab) == false)
            {
                GameObject g = Prefabber.LoadGameObject(clmr.treasurePrefab);
                if (g != null)
                {
                    // The treasure prefab is built under the map, with no link kept to the reward
                    // node.
                    Prefabber.Build(g, transform, true, false);
                }
            }
            m_MapRewardList.Add(clmr);

            // Each map chest is matched to its saved progress by rewardID.
            int nIndex = m_Rewards.GetRewardIndex(sID);
            bool bCollected = rewardProgressList[nIndex].collected;
            if (bCollected)
            {
                clmr.SetOpen(true);
            }
            else
            {
                clmr.SetClosed(true);
            }
        }
    }

    public bool ShowingPopup()
    {
        return UIGlobal.instance.topPopup() != null;
    }

    public void TryFailGame(SaveProgress saveProgress = null)
    {
        if(m_bHoldForPresentation)
        {
            return;
        }

        if (ShowingPopup())
            return;

        // A zero start time means Start has not run yet.
        if (m_fStartTime == 0f)
            return;
        float fTimeGone = Time.time;
        // For m_DelayRewardOpening seconds after the map starts, nothing pops up.
        if (fTimeGone < m_fStartTime + m_DelayRewardOpening) // if moving back from puzzle, forget opening 
                                                             // popups so player can readjust if they need to buying something
            return;

        // The event was lost. Level progress and purchases are wiped, played and failed counts go
        // up, and the map is held until the Reset coroutine ends.
        if (m_EventProgress.needsReset)
        {
            // The hold blocks map clicks, TryFailGame and TryOpenRewards until Reset clears it at
            // its end.
            m_bHoldForPresentation = true;
            m_EventProgress.needsReset = false;
            m_EventProgress.purchasedContent.Clear();
            ZEventSystem.Raise(new CustomPurchaseClearedEvent());

            foreach (LevelProgress lp in m_LevelProgress)
            {
                lp.highScore = 0;
                lp.stars = 0;
            }

            m_EventProgress.playedCount++;
            m_EventProgress.failedCount++;
            StartCoroutine(Reset(m_AfterLoseAnimation, m_WaitAfterLostEvent)); // animate chef walking back and forth

            if (saveProgress != null)
                saveProgress();
        }
    }

    public delegate void SaveProgress();

    public IEnumerator Reset(Chef.eParams chefAnimationToPlay, float fWaitForSeconds = 0.0f)
    {
        int nPathCount = 0;
        foreach (MapPath mapPath in m_MapPaths)
        {
            mapPath.CalcOrderedPoints(mapPath.orderedTrans, false);
            List<Transform> orderedtrans = mapPath.orderedTrans;
            // Reverses the path's own list in place, so nodes lock from the last one back to the
            // first. nLevelIndex counts down in step with it. With paths of 5 and 4 nodes, path 0
            // uses indexes 4..0 and path 1 uses 8..5.
            orderedtrans.Reverse();
            int nLevelIndex = (orderedtrans.Count - 1) + nPathCount;
            
            foreach (Transform t in mapPath.orderedTrans)
            {
                MapNode mapNode = t.GetComponentInChildren<MapNode>();
                if (mapNode != null && mapNode.GetState() == MapNode.eState.unlocked)
                {
                    CustomLevelInfo levelInfo = m_Progression.levelList[nLevelIndex];
                    mapNode.Set(this, nLevelIndex, false, true, levelInfo.levelIndexDisplay.ToString());
                    mapNode.SetState(MapNode.eState.locked);

                    yield return new WaitForSeconds(m_MapNodeDisableTime);
                }
                --nLevelIndex;
            }
            // Restores the original order, because orderedTrans is the same list other code walks
            // from first to last.
            orderedtrans.Reverse();
            nPathCount += orderedtrans.Count;
        }
        Chef chef = m_ChefObject != null ? m_ChefObject.GetComponentInChildren<Chef>() : null;
        if (chef != null && chefAnimationToPlay != Chef.eParams.None)
        {
            chef.Play(chefAnimationToPlay);
            // Waits one frame after Play before polling, so the animation's bool parameter is
            // already set.
            yield return null;

            bool bPlaying = true;
            // Polls until the animation clears its bool or the chef object is gone. The chef is
            // fetched again each frame so a destroyed one ends the loop.
            while (bPlaying && chef != null)
            {
                chef.GetBoolParam(chefAnimationToPlay, ref bPlaying);
                chef = m_ChefObject.GetComponentInChildren<Chef>();
                yield return null;
            }
        }

        if (fWaitForSeconds != 0f)
        {
            yield return new WaitForSeconds(fWaitForSeconds);
        }

        // The hold is lifted only after the map has been rebuilt.
        ResetMap();

        m_bHoldForPresentation = false;
    }

    // look for any rewards we have unlocked that we can collect,  popup a collect dialog if so
    public bool TryOpenRewards(SaveProgress saveProgress = null)
    {
        if (m_bHoldForPresentation)
        {
            // true means "busy, try later": held, a popup is up, or still within the delay. false
            // means no reward can be collected now.
            return true;
        }

        if (ShowingPopup())
            return true;

        if (m_fStartTime == 0f)
            return false;
        float fTimeGone = Time.time;
        if (fTimeGone < m_fStartTime + m_DelayRewardOpening) // if moving back from puzzle, forget opening 
            // popups so player can readjust if they need to buying something
            return true;

        List<LevelProgress> lpList = m_LevelProgress;
        List<RewardProgress> rpList = m_RewardProgress;
        if (rpList == null)
        {
            return false;
        }

        int nIndex = 0;

        if (m_Rewards == null)
            return false;

        foreach (CustomReward cr in m_Rewards.rewardList)
        {
            bool bUnLocked = m_Rewards.CalcIsRewardUnlocked(nIndex, lpList);
            bool bCollected = rpList[nIndex].collected;
            if (bUnLocked && !bCollected)
            {
                GameObject popup = ShowPopup(m_uiTreasurePopupPrefab);

                UICustomRewardsCollect uiCollect = popup.GetComponentInChildren<UICustomRewardsCollect>(true);

                if (uiCollect != null)
                {
                    uiCollect.Setup(cr);
                }

                // Collection starts at once while the popup is still showing. Only the first
                // collectable reward is handled per call.
                StartCoroutine(CollectReward(nIndex, saveProgress));
                return true;
            }

            ++nIndex;
        }

        return false;
    }

    public IEnumerator CollectReward(int nRewardIndex, SaveProgress saveProgress)
    {
        List<RewardProgress> rewardProgressList = m_RewardProgress;

        m_Rewards.CollectReward(nRewardIndex, rewardProgressList, true);

        GameEvent eventCurrent = GameEventManager.@get.activeEvent;
        if (eventCurrent != null)
        {
            // A repeatable event with a reward unlocked restarts. The chest's collected flag is
            // cleared so it can be earned again, and all level progress is zeroed.
            bool bIsRepeatable = eventCurrent.IsRepeatable() && eventCurrent.AreAnyRewardsUnlocked(); // the last 'collect' reward can't be repeated again

            if (bIsRepeatable)
            {
                // prime map for starting all over
                m_bHoldForPresentation = true;

                rewardProgressList[nRewardIndex].collected = false;

                foreach (LevelProgress levelProgressReset in eventCurrent.m_Progress.levels)
                {
                    levelProgressReset.highScore = 0;
                    levelProgressReset.stars = 0;
                }

                // how many events has the player done
                Analytics.TrackCount("game_event", 1, "completed", eventCurrent.m_Data.m_Name, null, null, null, null);

                eventCurrent.m_Progress.purchasedContent.Clear();
                eventCurrent.m_Progress.completedCount++;
                eventCurrent.m_Progress.playedCount++;

                // make sure we save all prog
                eventCurrent.SaveProgress();

                // The reset animation waits until every popup, including the collect popup, has
                // closed.
                while (ShowingPopup())
                {
                    yield return null;
                }
                
                StartCoroutine(Reset(m_AfterRewardCollectedAnimation, m_WaitAfterCollectionPopup)); // animate chef walking back and forth
                ZEventSystem.Raise(new GameEventStateRestartedEvent());
            }
            else
            {
                // Relies on the map reward nodes being found in the same order as
                // m_Rewards.rewardList.
                m_MapRewardList[nRewardIndex].SetOpen(true);
            }

            if (saveProgress != null)
                saveProgress();
        }
    }

    void BuildChef()
    {
        if (m_ChefObject == null)
            return;

        int nLockedLevelIndex = 0;

        List<LevelProgress> levelProgressList = m_LevelProgress;

        m_CurrChefNode = 0;
        m_NextChefNode = 0;

        bool bNeedsReset = m_EventProgress.needsReset;
        // While a reset is pending, the chef stays where it is placed and no walk starts.
        if (bNeedsReset)
        {
            return;
        }

        if (m_CurrentGoal != -1)
        {
            m_Progression.CalcCurrLevel(m_CurrentGoal, levelProgressList, ref m_CurrChefNode, ref m_NextChefNode, ref nLockedLevelIndex);
            int nMapSubtract = 0;

            if (m_Progression.levelList[m_CurrChefNode].levelPathIndex > 0)
            {
                for (int i = 0; i < m_Progression.levelList[m_CurrChefNode].levelPathIndex; ++i)
                {
                    nMapSubtract += m_MapPaths[i].orderedTrans.Count;
                }
                // Converts the global level indexes from CalcCurrLevel into indexes on the chef's
                // own path by subtracting the nodes of every earlier path. With paths of 5 and 4
                // nodes, global 7 on path 1 becomes local 7 - 5 = 2.
                m_CurrChefNode -= nMapSubtract;
                m_NextChefNode -= nMapSubtract;
            }
            
            m_CurrChefPos = m_CurrChefNode;
            // Some paths override the scale of the chef's first child.
            if (m_MapPath.m_UseMapPathOffset) m_ChefObject.transform.GetChild(0).transform.localScale = m_MapPath.m_ChefScale;
            m_ChefObject.transform.position = m_MapPath.CalcWorldPos(m_CurrChefPos, m_ChefOffset, false);

            StartCoroutine(crMoveChefToNode());
        }
        else
        {
            // With no walk target, every path shows its effect on node 0.
            for (int i = 0; i < m_MapPaths.Count; ++i)
            {
                SetupEffectInstances(i, 0);
            }
        }
    }

    IEnumerator crMoveChefToNode()
    {
        // Already on the target node: only the effect is placed, with no walk and no pregame
        // popup.
        if (m_CurrChefNode == m_NextChefNode)
        {
            // we can keep the prior level as the one that looks like they were there last
            SetupEffectInstances(m_MapPath, m_CurrChefNode);
            
            yield break;
        }

        float fPathSpeed = m_ChefWalkSpeed; // speed of the chef

        float fStart = m_CurrChefPos;
        Vector3 vEnd = m_MapPath.CalcWorldPos(m_NextChefNode, Vector3.zero, false);

        // The effect moves to the destination before the walk begins.
        SetupEffectInstances(m_MapPath, m_NextChefNode);
        
        Vector3 vOriginalScale = m_ChefObject.transform.localScale;

        Chef chef = m_ChefObject.GetComponentInChildren<Chef>();

        if (chef != null)
            chef.ParamSet(Chef.eParams.MapWalk, true);

        float fs = 0;
        while (true)
        {
            // The position is fractional along the path: fStart plus a 0..1 step.
            m_CurrChefPos = fs + fStart;

            Vector3 vScale = vOriginalScale;
            // Flips the sprite so it faces the way it walks. x goes negative when the target lies
            // to the right.
            if (vEnd.x - m_ChefObject.transform.position.x > 0)
            {
                vScale.x = -Mathf.Abs(vScale.x);
            }
            else
            {
                vScale.x = Mathf.Abs(vScale.x);
            }

            Vector3 vScaleA = m_MapPath.CalcWorldScale(m_CurrChefPos);
            vScale.Scale(vScaleA);

            m_ChefObject.transform.localScale = vScale;
            m_ChefObject.transform.position = m_MapPath.CalcWorldPos(m_CurrChefPos, m_ChefOffset, false);

            if (m_MapPath.m_UseMapPathOffset) m_ChefObject.transform.GetChild(0).transform.localScale = m_MapPath.m_ChefScale;

            // The exact comparison works because Mathf.Min clamps fs to exactly 1f. One last frame
            // runs at fs == 1, so the chef lands on the node. At a walk speed of 0.5 the walk
            // takes about 2 seconds.
            if (fs == 1)
                break;

            yield return null;
            fs = Mathf.Min(1f, fs + fPathSpeed * Time.deltaTime); // move him along
        }

        if (chef != null)
            chef.ParamSet(Chef.eParams.MapWalk, false);

        // once the chef has done his walking animation, 
        // automatically throw up the play popup
        if (string.IsNullOrEmpty(m_uiPregameScreenPath) == false)
        {
            if (m_MultiplePaths)
            {
                // With several paths m_NextChefNode is local to the selected path, so it is turned
                // back into a global level index. m_CurrentGoal is the global index of that path's
                // last node and m_ForCount its node count. For a path holding globals 10..14
                // (m_ForCount 5, goal 14) and local node 2, this gives 1 + 14 - (5 - 2) = 12. It
                // only holds when m_ForCount equals the path's node count.
                ProcessMessage("map point", 1+ m_CurrentGoal - (m_MapPath.m_ForCount - m_NextChefNode)); //  generic handler will figure out what map point.  Note: map points must be sequential from our map creation
            }
            else
            {
                ProcessMessage("map point", m_NextChefNode); //  generic handler will figure out what map point.  Note: map points must be sequential from our map creation
            }
        }

    }




    /// <summary>
    /// sPopup is the path into the resources, ie:  UI/Map_PopupRewardCollect
    /// </summary>
    public GameObject ShowPopup(string sPopup)
    {
        GameObject prefab = Prefabber.LoadGameObject(sPopup);
        if (prefab == null)
        {
            return null;
        }

        return ShowPopup(prefab);
    }

    public GameObject ShowPopup(GameObject prefab)
    {
        if(prefab == null)
        {
            return null;
        }

        GameObject modalGO = UIGlobal.instance.showModalDialog(prefab);

        if (modalGO == null)
        {
            return null;
        }

        // Pushing onto the popup stack makes ShowingPopup report true while this popup is up.
        UIGlobal.instance.pushPopup(modalGO, false);

        // The back button stays disabled for 0.3 seconds after the popup opens.
        UIGlobal.instance.disableBackbutton(0.3f);

        ZEventSystem.Raise(new RequestHideForPopupCreate());

        return modalGO;
    }

    /// <summary>
    /// The expectations are that the popup object is one with the retroActionService so that it can pop itself. 
    /// </summary>
    public void HidePopup()
    {
        GameObject popGO = UIGlobal.instance.topPopup();

        // Closes whichever popup is on top, not a specific one.
        UIGlobal.instance.removeModalDialog(popGO, false);
        UIGlobal.instance.popPopup(true, true);

        ZEventSystem.Raise(new RequestShowForPopupDestroy());
    }
}
