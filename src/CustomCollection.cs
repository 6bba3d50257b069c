public class CustomCollection :  UnityEngine.MonoBehaviour
{
    public const string DEBUG_MATCH_ALL_TYPES_KEY = "COLLECTION_DEBUG";

    public System.Collections.Generic.List<CustomCollectionDropData> m_DropDataList = null;
    public System.Collections.Generic.List<CustomCollectionInfo> tierList = null;
    public UnityEngine.AnimationCurve dropScaleForAheadLevelsCurve;
    public string ineligibleChapterSetLaunchPrefab;
    public string postGameBadgeBuilderPrefab;
    public string postGameMapBadgeBuilderPrefab;

    private ZEventBank m_EventBank;
    private System.Collections.Generic.List<PuzzleDropData> puzzleDropDataList = new System.Collections.Generic.List<PuzzleDropData>();
    private System.Collections.Generic.List<PuzzleDropData> puzzleDropDataSortedSimpleList = new System.Collections.Generic.List<PuzzleDropData>();
    private System.Collections.Generic.List<PuzzleDropData> puzzleDropDataSortedNextMoveAmountList = new System.Collections.Generic.List<PuzzleDropData>();
    private System.Collections.Generic.Dictionary<string, PuzzleDropData> puzzleDropDataDictionary = new System.Collections.Generic.Dictionary<string, PuzzleDropData>();
    public System.Collections.Generic.Dictionary<string, EarnedPresData> earnedPresDataDictionary = new System.Collections.Generic.Dictionary<string, EarnedPresData>();
    public int earnedPresLevelIndex = -1;
    private float puzzleDropDataRateSum = 0;		// highest plus all other general drop rates added up.
    private float puzzleDropDataRateHighest = 0;	// General drop rate of highest drop rate puzzle thing.
    private float puzzleDropDataRateRandRange = 0;	// For selecting drop item when not using fallback mechanism.

    // There are going to be more Puzzle Pieces than we have Gems of a given color on the Collection Tier, so we need to roll the
    // dice on how many Puzzle Pieces will be allowed to generate Tier Gems. This means that the SAME puzzle could have a very
    // different experience on different attempts.
    // 
    // To handle this, there are three main statistics we look at per drop item (gem color on tier or bonus gem):
    //   - The drop rate, how often a given puzzle piece should generate this drop item.
    //   - The expected drop amount, how often we would expect per puzzle + round should we drop this item.
    //   - The standard deviation of the expected drop amount, our allowance in deviation from the average.
    // 
    // Interleaved with this design, we also have to struggle with the fact that we don't know how many moves are in the given
    // puzzle ahead of time. For that reason, each drop item can be considered to be using one of three drop modes, each with
    // their own drawbacks and conveniences.
    
    // A REFRESHER on these drop modes.
    // 
    // ### SIMPLE DROP ###
    //    The simple drop has no context of how many moves there are in the puzzle, so it uses only the drop rate + standard
    // deviation stats to decide if a given puzzle piece should spawn a drop, and which one.
    // 
    // Pros: It is guaranteed to start dropping. It is able to drop the "filler" items like sugar to fill the expected amount up.
    // Cons: Very high chance to over- or under-shoot on how many drops we'd like. Hard to ballance sugar drops vs star drops.
    // 
    // ### BETWEEN MOVES BASED ON EXPECTED DROP AMOUNT ###
    //    Once the puzzle starts, the number of remaining moves are figured out. With the expected drops amounts and the remaining
    // number of moves, we can calculate the expected amount to drop per move. This calculation is then decreased by how many
    // already dropped this puzzle, and then adjusted where needed (being below 0 for example).
    // 
    // Pros: Helps smooth out the distribution of drops.
    // Cons: Requires the drop item to be able to spawn in the first place, there's unfortunately no way to drop the "filler" items.
    // 
    // ### MOVE END FILL ###
    //    If the puzzle is able to detect that the moves are suspected to be about to end, and there are still undropped items,
    // then a last second drop is done. When the moves vanish after the round is done, gems replace what is between them.
    // When that happens, we signal to the drop system that it is about. The drop system then uses a batch token, taking
    // the expected amounts to drop and the already dropped amounts, and just creates all simple drops until the replacements
    // are all finished. This signal sometimes comes after the round, however.
    // 
    // Pros: Guarantee accuracy, able to make up for drops that may not have been being filled.
    // Cons: What if the blocks adjacent to the moves have not finished swapping?

    public bool puzzleDropOnlyDoSimple { get; private set; } = false;

    private void Start()
    {
        m_EventBank = new ZEventBank(
          ZEventBank.Listener<PuzzlePresentationEvent>(OnPuzzlePresentationEvent),
          ZEventBank.Listener<ProgressRoundOverCalculated>(OnProgressRoundOverCalculated),
          ZEventBank.Listener<PuzzleDestroyedEvent>(OnPuzzleDestroyedEvent)
        );
    }

    private void OnDestroy()
    {
        // Listeners are removed here so a destroyed object gets no more puzzle events.
        if (m_EventBank != null)
        {
            m_EventBank.RemoveAll();
        }
    }

    public void RewardUser(string sRewardID)
    {
        GameEvent EvData = GameEventManager.get.activeEvent;

        int nIndex = EvData.m_CustomRewards.GetRewardIndex(sRewardID);

        // removes reward after rewarding it
        EvData.m_CustomRewards.CollectReward(nIndex, EvData.m_Progress.rewards, false);

        CustomReward csEvData = EvData.m_CustomRewards.GetReward(sRewardID);
        System.Collections.Generic.List<RewardSystem.RewardGift> rewards = new System.Collections.Generic.List<RewardSystem.RewardGift>();

        foreach (CustomGift csGift in csEvData.gifts)
        {

            RewardSystem.RewardGift gift = new RewardSystem.RewardGift(csGift.gift, csGift.quantity);
            rewards.Add(gift);
        }

        System.Collections.Generic.List<RewardSystem.ExtraData> extraData = new System.Collections.Generic.List<RewardSystem.ExtraData>();
        extraData.Add(new RewardSystem.ExtraData(RewardSystem.ExtraDataType.EnableObject, sRewardID));

        RewardSystem.instance.AddReward(csEvData.displayPrefabOverride,
            "Collection event gift", rewards, extraData);
    }

    public CustomCollectionInfo GetActiveTierData()
    {
        GameEvent EvData = GameEventManager.get.activeEvent;

        int index = EvData.m_Progress.collectionActiveIndex;

        if (index < 0 || index >= tierList.Count)
            return null;

        return tierList[index];
    }

    public CollectionLevelProgress GetActiveLevelProgress()
    {
        GameEvent csEvData = GameEventManager.get.activeEvent;
        CustomCollectionInfo collectionTierData = GetActiveTierData();

        // This returns null when there is no active tier or no chapter-set key, and the callers
        // read null as "nothing completed yet".
        if (collectionTierData == null || collectionTierData.collectionTierProgress == null)
            return null;

        CollectionLevelProgress result = null;

        string chapterSetKey = zFriendFlixFriendDataManager.instance.GetKeyForCurrentChapterSet();
        if (!string.IsNullOrEmpty(chapterSetKey))
        {
            csEvData.m_Progress.collectionChapterSetProgressDict.TryGetValue(chapterSetKey, out result);
        }

        return result;
    }

    public CustomCollectionDropData GetDropData(string dropDataID)
    {
        // This returns null for an unknown id, and the callers skip that tier.
        return m_DropDataList.Find(iterItem => iterItem.dropDataID == dropDataID);
    }

    public void UpdateCollectibleProgress(ref System.Collections.Generic.Dictionary<string, int> typesAndQuantities)
    {
        GameEvent EvData = GameEventManager.get.activeEvent;

        CustomCollectionInfo csInfo = GetActiveTierData();

        if (csInfo == null || csInfo.collectionTierProgress == null)
            return;

        int amountRemoved = 0;

        foreach (var it in typesAndQuantities)
        {
            // The debug key counts toward any tier's type, so testing can fill tiers with any
            // drop.
            if (it.Value > 0
                && (csInfo.dropDataID == it.Key || it.Key == DEBUG_MATCH_ALL_TYPES_KEY))
            {
                amountRemoved += it.Value;
            }
        }

        // Collected amounts spill over into later tiers. With 10 required, 7 held and 5 collected,
        // this tier gets 3 and the next tier gets 2. The loop ends when nothing is left or there
        // is no active tier past the last one.
        while (csInfo != null)
        {
            CollectionTierProgress tierProgress = csInfo.collectionTierProgress;

            if (csInfo.collectionTierProgress == null)
                break;

            int requiredRemainingAmount = csInfo.requiredCollectibleAmount - tierProgress.itemsCollected;
            int increaseAmount = UnityEngine.Mathf.Min(requiredRemainingAmount, amountRemoved);

            tierProgress.itemsCollected += increaseAmount;
            amountRemoved -= increaseAmount;

            // A tier that fills grants its reward and moves the active index on before the next
            // pass reads the new active tier.
            if (tierProgress.itemsCollected >= csInfo.requiredCollectibleAmount)
            {
                RewardUser(csInfo.customRewardID);
                EvData.m_Progress.CollectionActiveIndexMoveToNext();

                foreach (var it in EvData.m_Data.m_CutsceneInfo)
                {
                    if (csInfo.customRewardID == it.m_RewardID)
                    {
                        // A cutscene is queued the first time its reward is earned, or every time
                        // if it is marked to play each time.
                        if (!EvData.m_Progress.playedCutscenes.Contains(it.m_Cutscene)
                            || it.m_PlayEachTime)
                        {
                            EvData.m_Progress.playedCutscenes.Add(it.m_Cutscene);
                            LevelCutscenes.Get.EnqueueCutscene(it.m_Cutscene, Game.eStates.map);
                        }
                    }
                }
            }

            if (amountRemoved <= 0)
                break;

            csInfo = GetActiveTierData();
        }

        // The level is marked completed even if nothing was collected. IsLevelEligible then stops
        // drops on this level in this chapter set.
        CollectionLevelProgress levelProgress = GetActiveLevelProgress();
        if (levelProgress == null)
        {
            string chapterSetKey = zFriendFlixFriendDataManager.instance.GetKeyForCurrentChapterSet();
            // Progress is only created for a non-null chapter-set key. An empty key still gets an
            // entry here, but GetActiveLevelProgress never reads it.
            if (chapterSetKey != null)
            {
                levelProgress = new CollectionLevelProgress();
                EvData.m_Progress.collectionChapterSetProgressDict[chapterSetKey] = levelProgress;
            }
        }

        if (levelProgress != null)
        {
            levelProgress.MarkCompletedLevel(Game.Get.selectedLevelIndex);
        }

        EvData.SaveProgress();

        int itemsCollected = 0, totalItems = 0;
        GetCollectedAndTotalCollectionItems(ref itemsCollected, ref totalItems);
        ZEventSystem.Raise(new CollectionProgressUpdatedEvent(itemsCollected, totalItems));
    }

    public void FromJSON(System.Collections.Hashtable collectionTable)
    {
        System.Collections.ArrayList dropDropRateArr = null;
        JSONHelper.TryGetArray(collectionTable, "dropDataList", ref dropDropRateArr);
        if (dropDropRateArr != null)
        {
            m_DropDataList = new System.Collections.Generic.List<CustomCollectionDropData>(dropDropRateArr.Count);
            for (int i = 0; i < dropDropRateArr.Count; i++)
            {
                System.Collections.Hashtable dropDropRateTable = dropDropRateArr[i] as System.Collections.Hashtable;
                if (dropDropRateTable == null)
                    continue;

                m_DropDataList.Add(new CustomCollectionDropData());

                m_DropDataList[m_DropDataList.Count - 1].FromJSON(dropDropRateTable);
            }
        }

        System.Collections.ArrayList tierListArr = null;
        JSONHelper.TryGetArray(collectionTable, "tierList", ref tierListArr);
        if (tierListArr != null)
        {
            tierList = new System.Collections.Generic.List<CustomCollectionInfo>(tierListArr.Count);

            for (int i = 0; i < tierListArr.Count; i++)
            {
                System.Collections.Hashtable tierTable = tierListArr[i] as System.Collections.Hashtable;
                if (tierTable == null)
                    continue;

                tierList.Add(new CustomCollectionInfo());

                tierList[tierList.Count - 1].FromJSON(tierTable);
            }
        }

        JSONHelper.TryGetString(collectionTable, "ineligibleChapterSetLaunchPrefab", ref ineligibleChapterSetLaunchPrefab);
        JSONHelper.TryGetString(collectionTable, "postGameBadgeBuilderPrefab", ref postGameBadgeBuilderPrefab);
    }

    public void ToJSON(System.Collections.Hashtable table)
    {
        System.Collections.ArrayList dropDataListArr = new System.Collections.ArrayList();
        foreach (CustomCollectionDropData dropData in m_DropDataList)
        {
            System.Collections.Hashtable dropDataTable = new System.Collections.Hashtable();
            dropData.ToJSON(dropDataTable);

            dropDataListArr.Add(dropDataTable);
        }
        table["dropDataList"] = dropDataListArr;

        System.Collections.ArrayList tierListArr = new System.Collections.ArrayList();
        foreach (CustomCollectionInfo tierData in tierList)
        {
            System.Collections.Hashtable tierTable = new System.Collections.Hashtable();
            tierData.ToJSON(tierTable);

            tierListArr.Add(tierTable);
        }
        table["tierList"] = tierListArr;

        table["ineligibleChapterSetLaunchPrefab"] = ineligibleChapterSetLaunchPrefab;

        table["postGameBadgeBuilderPrefab"] = postGameBadgeBuilderPrefab;
    }

    private void ClearPuzzleDropValues()
    {
        puzzleDropDataList.Clear();
        puzzleDropDataSortedSimpleList.Clear();
        puzzleDropDataSortedNextMoveAmountList.Clear();
        puzzleDropDataDictionary.Clear();
        puzzleDropDataRateSum = 0;
        puzzleDropDataRateHighest = 0;
        puzzleDropDataRateRandRange = 0;
        puzzleDropOnlyDoSimple = false;
    }

    public void ClearEarnedPresData()
    {
        earnedPresDataDictionary.Clear();
        earnedPresLevelIndex = -1;
    }

    public System.Collections.Generic.List<PuzzleDropData> GetPuzzleDropDataList()
    {
        return puzzleDropDataList;
    }

    public bool HasAnyPuzzleDropData()
    {
        return (puzzleDropDataList.Count > 0);
    }

    /// <summary>
    /// Pieces on locked spots, pieces carrying extra time, and anything that is not a basic gem
    /// never get badges.
    /// </summary>
    public bool IsBadgeablePiece(PuzzlePiece puzzlePiece)
    {
        BoardSpot boardSpot = puzzlePiece.boardSpot;
        if (boardSpot != null && boardSpot.locked)
            return false;

        if (puzzlePiece.extraTime > 0)
            return false;

        return Puzzle.get.IsBasicGem(puzzlePiece);
    }

    public bool IsCurrentChapterSetEligible()
    {
        return true;
    }

    /// <summary>
    /// Quest levels and levels already completed in this chapter set get no drops.
    /// </summary>
    public bool IsLevelEligible(LevelInfo levelInfo)
    {
        if (levelInfo.isQuest)
            return false;

        if (!IsCurrentChapterSetEligible())
            return false;

        CollectionLevelProgress levelProgress = GetActiveLevelProgress();
        return levelProgress == null || !levelProgress.HasCompletedLevel(levelInfo.levelIndex);
    }

    public class PuzzleDropData
    {
        public class PuzzleValueData
        {
            public CustomCollectionDropData.ValueData tableValueData;
            public UnityEngine.GameObject puzzlePieceBadgePrefab;
        }

        public CustomCollectionDropData tableDropData = null;

        public bool usePerMoveDropCalculation = false;
        public float expectedCreateAmountBase = 0;						// Drop data table, or fallback data that could get interpolated.
        public float expectedCreateAmountAdjusted = 0;					// Either has Gaussian noise applied, or a previous extend move value.
        public float expectedDropPerMove = 0;
        public float initialExpectedDropPerMoveBase = 0;				// When extend moves happens, we make a guesstimate based on this.
        public float expectedCreateStandardDeviation = 0;
        public int nextMoveAmountToDrop = 0;							// Gets decremented as drops happen. Because the expected drop amounts
																		// are floating point, we have to get rid of floating point weirdness.

        public int batchFillMoveAmountRemaining = 0;

        public float simpleDropRate = 0;
        public System.Collections.Generic.List<PuzzleValueData> sortedValueDataList = new System.Collections.Generic.List<PuzzleValueData>();
        public float valueDataWeightSum = 0;							// For weighted chance of drop value.

        public int numGeneratedInPuzzle = 0;							// How often we dropped an item of this type during the puzzle, no relation to if it was collected or not.
        public int numCollectedInPuzzle = 0;							// How often an item of this type was collected during the puzzle.
        public int totalValueCollectedInPuzzle = 0;						// How much total is collected, in case of wacky values.
    }

    public class EarnedPresData
    {
        public CustomCollectionDropData tableDropData = null;
        public int totalValueCollected = 0;
    }

    public class FillTraceToDropData
    {
        public PuzzleDropData dropData = null;
        public int fillTraceIndex = -1;
    }

    private void PuzzleFinished()
    {
        ClearPuzzleDropValues();
    }

    /// <summary>
    /// The scale is 1 for quests or for a curve with fewer than two keys. Otherwise it is read from
    /// the curve by how many levels ahead the player is, and kept within 0.01 to 1, so it can only
    /// lower drops and never turn them off.
    /// </summary>
    private float CalcGlobalDropScale(LevelInfo selectedLevelInfo)
    {
        if (selectedLevelInfo.isQuest)
            return 1;

        if (dropScaleForAheadLevelsCurve.length < 2)
            return 1;

        // e.g. if zero ahead, then we are not playing ahead, treat like 0 means last showed up on NEW yet.
        // However, if last showed up on NEW = 14, and this level is the 14th level in the set (index 13),
        // then we are zero levels ahead by 13. Above 1 still counts as not playing ahead by at least one level.
        int nAheadIndex = UnityEngine.Mathf.Max(zFriendFlixUser.lastCompletedLevelIndex + 1 - selectedLevelInfo.levelIndex, 0);
        if (DebugMenu.GetBool("CustomCollection/Override Ahead Level", false))
        {
            nAheadIndex = DebugMenu.GetInt("CustomCollection/Override Ahead Level Value", 0);
        }
        float curveResult = dropScaleForAheadLevelsCurve.Evaluate((float)nAheadIndex);

        // Make sure that nothing is saying to not earn this presenter type if it is likely to happen.
        curveResult = UnityEngine.Mathf.Clamp(curveResult, 0.01f, 1.0f);

        return curveResult;
    }

    private void GeneratePuzzleDropDataList(LevelInfo levelInfo, float globalDropScale)
    {
        bool wasValid = false;
        int failCount = 0;
        PuzzleLevelGame.AggregateData aggregateData = levelInfo.aggregateData;

        if (aggregateData.isValid)
        {
            wasValid = true;

            // The 50th-percentile fail count stands for how hard the level is. Negative results
            // are raised to 0 so the lookup never starts below the first point.
            failCount = UnityEngine.Mathf.Max(aggregateData.CalcFailCountFromPercentile(50), 0);
        }
        else
        {
            wasValid = false;
        }

        CustomCollectionInfo activeTierData = GetActiveTierData();

        foreach (CustomCollectionInfo tierDataIter in tierList)
        {
            if (tierDataIter != activeTierData)		// Only get the things that we want at the current tier.
                continue;

            string currentDropDataID = tierDataIter.dropDataID;

            CustomCollectionDropData tableDropData = GetDropData(currentDropDataID);
            if (tableDropData == null)
                continue;

            // Each drop table is added at most once per puzzle. The dictionary below would throw
            // on a second id.
            PuzzleDropData alreadyExistingData = puzzleDropDataList.Find(pIterData => (pIterData.tableDropData == tableDropData));
            if (alreadyExistingData != null)
                continue;

            float simpleDropRate = 0;           // Overall, "what's the chance of drop in this puzzle?"
            float fullExpectedCreatedAmount = 0;// The expected average about of drops this puzzle.
            float expCreatStdDev = tableDropData.expectedCreateStandardDeviation;

            CustomCollectionDropData.FailCountData failCountData = null;
            if (wasValid)
            {
                // We will compare the given fail count with a list of values for drops, pick which simple drop rate looks the closest.
                failCountData = CalculateInterpolatedDropFailCountData(failCount, tableDropData.dropFailCountAt50thData);
                if (failCountData != null)
                {
                    simpleDropRate = failCountData.simpleDropRate;
                    fullExpectedCreatedAmount = failCountData.expectedCreateAmount;
                }
            }

            // Without valid aggregate data, or with no fail-count points, the table's fallback
            // rate and amount are used.
            if (failCountData == null)
            {
                simpleDropRate = tableDropData.fallbackSimpleDropRate;
                fullExpectedCreatedAmount = tableDropData.fallbackExpectedCreateAmount;
            }

            // The difficulty lookup comes first and the ahead-level scale second, so both the
            // per-piece rate and the expected total shrink together.
            simpleDropRate *= globalDropScale;                  // Adjusting for ahead of time.
            fullExpectedCreatedAmount *= globalDropScale;

            if (DebugMenu.GetBool("CustomCollection/Override Drop Values", false))
            {
                simpleDropRate = DebugMenu.GetFloat("CustomCollection/Override Drop Simple Rate", 0);
                fullExpectedCreatedAmount = DebugMenu.GetFloat("CustomCollection/Override Drop Expected Create", 0);
                expCreatStdDev = DebugMenu.GetFloat("CustomCollection/Override Drop Expected Create Std Dev", 0);
            }

            PuzzleDropData addDropData = new PuzzleDropData();
            addDropData.simpleDropRate = simpleDropRate;
            addDropData.usePerMoveDropCalculation = true;
            addDropData.expectedCreateAmountBase = fullExpectedCreatedAmount;
            addDropData.expectedCreateStandardDeviation = expCreatStdDev;
            addDropData.expectedCreateAmountAdjusted = GetAdjustedExpectedCreateAmount(addDropData.expectedCreateAmountBase, addDropData.expectedCreateStandardDeviation);

            if (puzzleDropOnlyDoSimple)
            {
                addDropData.usePerMoveDropCalculation = false;          // Turn off this version, can't predict how many moves at puzzle start.
            }

            addDropData.tableDropData = tableDropData;
            addDropData.sortedValueDataList.Clear();	                // Organized for weight/chance purposes.

            addDropData.valueDataWeightSum = 0;
            foreach (CustomCollectionDropData.ValueData tableValueData in tableDropData.valueDataList)
            {
                PuzzleDropData.PuzzleValueData newValueData = new PuzzleDropData.PuzzleValueData();
                newValueData.tableValueData = tableValueData;
                newValueData.puzzlePieceBadgePrefab = Prefabber.LoadGameObject(tableValueData.puzzlePieceBadgePrefab);

                addDropData.valueDataWeightSum += tableValueData.weight;

                addDropData.sortedValueDataList.Add(newValueData);
            }

            // Value entries are sorted by weight in ascending order for the same walk used in
            // ApplyDrop.
            addDropData.sortedValueDataList.Sort((PuzzleDropData.PuzzleValueData pData1, PuzzleDropData.PuzzleValueData pData2) =>
            {
                return pData1.tableValueData.weight.CompareTo(pData2.tableValueData.weight);
            });

            puzzleDropDataList.Add(addDropData);
            puzzleDropDataDictionary.Add(currentDropDataID, addDropData);
        }
    }

    private float GetAdjustedExpectedCreateAmount(float baseAmount, float standardDeviation)
    {
        // With no deviation the amount is used unchanged, so the same level gives the same target
        // on every attempt.
        if (standardDeviation <= 0)
            return baseAmount;

        // The noise is clamped to three standard deviations, so a base of 8 with a deviation of 2
        // ends up between 2 and 14. The result is not clamped at zero and can come out negative
        // when the deviation is large next to the base.
        float randomAdjust = AIUtils.GetGaussianFloat(0, standardDeviation);
        float deviationMag = standardDeviation * 3;
        randomAdjust = UnityEngine.Mathf.Clamp(randomAdjust, -deviationMag, deviationMag);

        float adjustedAmount = randomAdjust + baseAmount;

        return adjustedAmount;
    }

    private void SetupSortedSimpleList()
    {
        // Sorting ascending makes the walk in SelectDropData check the rarest items first. The
        // random range then stays proportional to each rate instead of favouring whatever was
        // added first.
        puzzleDropDataSortedSimpleList.Clear();
        for (int i = 0; i < puzzleDropDataList.Count; i++)
        {
            PuzzleDropData dropData = puzzleDropDataList[i];

            // Puts in a sorted order so rand for drop creation doesn't get really skewed to first entries.
            puzzleDropDataSortedSimpleList.Add(dropData);
        }
        puzzleDropDataSortedSimpleList.Sort((PuzzleDropData pData1, PuzzleDropData pData2) =>
        {
            return pData1.simpleDropRate.CompareTo(pData2.simpleDropRate);
        });

        // For no-drop fallback algorithms, because we need to prevent the max chance of drops nearly impossible
        // (otherwise after rolling for no drop, we roll to see which won't be there!)
        puzzleDropDataRateHighest = puzzleDropDataSortedSimpleList[0].simpleDropRate;
        for (int i = 0; i < puzzleDropDataSortedSimpleList.Count; i++)
        {
            PuzzleDropData dropData = puzzleDropDataSortedSimpleList[i];

            // The sum starts from the zero set by ClearPuzzleDropValues, so this must only run
            // once after each clear.
            puzzleDropDataRateSum += dropData.simpleDropRate;
            if (dropData.simpleDropRate > puzzleDropDataRateHighest)
            {
                puzzleDropDataRateHighest = dropData.simpleDropRate;
            }
        }

        // If every rate is zero the range stays 0, so every roll gives a choice of 0.
        if (puzzleDropDataRateHighest > 0)
        {
            puzzleDropDataRateRandRange = puzzleDropDataRateSum / puzzleDropDataRateHighest;
        }
    }

    /// <summary>
    /// The per-move rate spreads what is still owed over the moves left. For 10 expected, 3 already
    /// made and 14 moves left, the rate is 0.5. It is 0 once as many drops as expected have been
    /// made, so it never goes negative.
    /// </summary>
    private float CalculateExpectedDropsPerMove(float expectedCreateAmount, int numMovesRemaining, int numAlreadyCreated)
    {
        float expectedDropAmount = expectedCreateAmount - numAlreadyCreated;

        if (expectedDropAmount > 0)
        {
            return (expectedDropAmount / numMovesRemaining);
        }
        else
        {
            return 0;
        }
    }

    public void AdjustForExtendMoves(int numExtendMoves, int newNumMovesRemaining)
    {
        if (numExtendMoves <= 0)
            return;

        // Bonus moves add drops on top of the current target instead of rebuilding it. Each extend
        // move is worth the per-move rate worked out at puzzle start, given fresh noise. With 0.5
        // per move and 4 extra moves, about 2 more drops are added before the noise.
        for (int i = 0; i < puzzleDropDataList.Count; i++)
        {
            PuzzleDropData dropData = puzzleDropDataList[i];

            if (dropData.usePerMoveDropCalculation)
            {
                float dropAmountBonus = dropData.initialExpectedDropPerMoveBase * numExtendMoves;
                dropAmountBonus = GetAdjustedExpectedCreateAmount(dropAmountBonus, dropData.expectedCreateStandardDeviation);

                dropData.expectedCreateAmountAdjusted += dropAmountBonus;       // Bonus moves allow some extra drops.
            }
        }

        // The per-move numbers are then rebuilt from the new move count, so drops already made
        // this puzzle still count against the grown total.
        ResetMoveDropCalculations(newNumMovesRemaining);
    }

    public void ResetMoveDropCalculations(int numMovesRemaining)
    {
        for (int i = 0; i < puzzleDropDataList.Count; i++)
        {
            PuzzleDropData dropData = puzzleDropDataList[i];

            if (dropData.usePerMoveDropCalculation)
            {
                dropData.expectedDropPerMove = CalculateExpectedDropsPerMove(dropData.expectedCreateAmountAdjusted, numMovesRemaining, dropData.numGeneratedInPuzzle);
            }
        }

        for (int i = 0; i < puzzleDropDataList.Count; i++)
        {
            PuzzleDropData dropData = puzzleDropDataList[i];

            if (dropData.usePerMoveDropCalculation)
            {
                // This rounds at random so the average matches the real per-move rate. For 2.3 the
                // amount is 2, with a 30% chance of becoming 3. Over many moves this averages 2.3
                // instead of losing the fraction every move.
                dropData.nextMoveAmountToDrop = (int)dropData.expectedDropPerMove;
                float leftOver = dropData.expectedDropPerMove - dropData.nextMoveAmountToDrop;
                if (leftOver > 0)
                {
                    if ((UnityEngine.Random.Range(0, 1.0f)) < leftOver)
                    {
                        dropData.nextMoveAmountToDrop++;
                    }
                }
            }
        }
    }

    public void CalcPendingMoveDrops(System.Collections.Generic.List<FillTrace> fillTraceList, bool isPostRound)
    {
        if (fillTraceList.Count <= 0)
            return;

        // After the round, the batch fill targets everything still owed for the whole puzzle.
        // During play it targets only this move's quota.
        bool remainPostRound = isPostRound && Config.getValue("CollectionDropRemainingPostRound", true);

        puzzleDropDataSortedNextMoveAmountList.Clear();
        for (int i = 0; i < puzzleDropDataList.Count; i++)
        {
            PuzzleDropData dropData = puzzleDropDataList[i];

            if (puzzleDropDataList[i].usePerMoveDropCalculation)
            {
                puzzleDropDataSortedNextMoveAmountList.Add(dropData);

                if (remainPostRound)
                {
                    // The expected total is rounded down first. For 7.8 expected and 5 made, 2
                    // remain. Overshooting gives 0, never a negative amount.
                    int remainingAmount = UnityEngine.Mathf.Max(UnityEngine.Mathf.FloorToInt(dropData.expectedCreateAmountAdjusted) - dropData.numGeneratedInPuzzle, 0);
                    dropData.batchFillMoveAmountRemaining = remainingAmount;
                }
                else
                {
                    dropData.batchFillMoveAmountRemaining = dropData.nextMoveAmountToDrop;
                }
            }
        }
    }

    private PuzzleDropData WeightedRandomSelectForBatchFill()
    {
        PuzzleDropData selected = puzzleDropDataSortedNextMoveAmountList[0];
        if (puzzleDropDataSortedNextMoveAmountList.Count > 1)
        {
            int remainingAmountSum = 0;
            for (int i = 0; i < puzzleDropDataSortedNextMoveAmountList.Count; i++)
            {
                if (puzzleDropDataSortedNextMoveAmountList[i].batchFillMoveAmountRemaining > 0)
                {
                    remainingAmountSum += puzzleDropDataSortedNextMoveAmountList[i].batchFillMoveAmountRemaining;
                }
            }

            puzzleDropDataSortedNextMoveAmountList.Sort((PuzzleDropData pData1, PuzzleDropData pData2) =>
            {
                return pData1.batchFillMoveAmountRemaining.CompareTo(pData2.batchFillMoveAmountRemaining);
            });

            // Unity's int Range leaves out its upper bound, so the roll is 0 to one below the sum
            // and always lands on an entry with something left.
            int weightNumber = UnityEngine.Random.Range(0, remainingAmountSum);

            selected = puzzleDropDataSortedNextMoveAmountList[0];
            for (int i = 0; i < puzzleDropDataSortedNextMoveAmountList.Count; i++)
            {
                PuzzleDropData iterData = puzzleDropDataSortedNextMoveAmountList[i];
                if (iterData.batchFillMoveAmountRemaining > 0)
                {
                    int weightData = iterData.batchFillMoveAmountRemaining;
                    if (weightData > weightNumber)
                    {
                        selected = iterData;
                        break;
                    }

                    weightNumber -= weightData;
                }
            }
        }

        // Null means the chosen entry has nothing left to fill, which ends the batch.
        if (selected.batchFillMoveAmountRemaining > 0)
        {
            return selected;
        }

        return null;
    }

    // Given how many dropped this puzzle.
    private void CalcProgress()
    {
        if (puzzleDropDataList.Count <= 0)
            return;

        System.Collections.Generic.Dictionary<string, int> typesAndQuantities = new System.Collections.Generic.Dictionary<string, int>();

        // Progress counts the total value collected, so one badge worth 3 adds 3. This is not the
        // number of badges.
        foreach (PuzzleDropData pData in puzzleDropDataList)
        {
            typesAndQuantities.Add(pData.tableDropData.dropDataID, pData.totalValueCollectedInPuzzle);

            EarnedPresData earnData = null;
            earnedPresDataDictionary.TryGetValue(pData.tableDropData.dropDataID, out earnData);
            if (earnData != null)
            {
                earnData.totalValueCollected = pData.totalValueCollectedInPuzzle;
            }
        }

        GameEvent EvData = GameEventManager.get.activeEvent;

        UpdateCollectibleProgress(ref typesAndQuantities);

        EvData.SaveProgress();
    }

    /// <summary>
    /// Fail-count points are looked up as a line sorted by fail count in ascending order. 'best' is
    /// the last point at or below the given count and 'next' is the first point above it. An
    /// unsorted list would pair the wrong points.
    /// </summary>
    private CustomCollectionDropData.FailCountData CalculateInterpolatedDropFailCountData(int failCount, System.Collections.Generic.List<CustomCollectionDropData.FailCountData> fullDataList)
    {
        if (fullDataList.Count <= 0)
            return null;

        CustomCollectionDropData.FailCountData best = null;
        CustomCollectionDropData.FailCountData next = null;

        for (int i = 0; i < fullDataList.Count; i++)
        {
            CustomCollectionDropData.FailCountData failCountData = fullDataList[i];
            if (failCount >= failCountData.failCount)
            {
                best = failCountData;
            }
            else if (next == null)
            {
                next = failCountData;
            }
        }

        // The bounds we lerp values between are the 'best' and 'next' pair. If we did not find a pair, then
        // the given count was outside of the list's boundaries, and the closest bound is used.

        CustomCollectionDropData.FailCountData newAvg = new CustomCollectionDropData.FailCountData();
        newAvg.failCount = failCount;

        if (best == null)
        {
            // The given fail count is smaller than any fail count in this list.
            newAvg.CopyDropParamsFrom(next);
            return newAvg;
        }

        if (next == null)
        {
            // The given fail count is at or above every fail count in this list.
            newAvg.CopyDropParamsFrom(best);
            return newAvg;
        }

        // Two points with equal fail counts would divide by zero, so the lower point is used as
        // is.
        int chapterSetScaleDenominator = next.failCount - best.failCount;
        if (chapterSetScaleDenominator <= 0)
        {
            newAvg.CopyDropParamsFrom(best);
            return newAvg;
        }

        // For points at fail counts 2 and 6 and a fail count of 3, the blend factor is 0.25, a
        // quarter of the way from 'best' to 'next'.
        float chapterSetScale = (float)(failCount - best.failCount) / (float)chapterSetScaleDenominator;

        newAvg.LerpDropParamsBetween(chapterSetScale, best, next);
        return newAvg;
    }

    /// <summary>
    /// The full range is the sum of rates divided by the highest rate. With rates 0.2 and 0.3 the
    /// roll falls in 0 to about 1.67, while the rates only cover 0.5 of it. Most rolls then give no
    /// drop, so each rate acts like a chance per piece.
    /// </summary>
    private PuzzleDropData SelectDropDataWithFullRange()
    {
        return SelectDropData(puzzleDropDataRateRandRange);
    }

    /// <summary>
    /// The local range is just the sum of rates, so nearly every roll picks something. The forced
    /// drop at puzzle start relies on this.
    /// </summary>
    private PuzzleDropData SelectDropDataWithLocalRange()
    {
        return SelectDropData(puzzleDropDataRateSum);
    }

    /// <summary>
    /// The rates are walked from smallest to largest, taking away each rate until one covers what
    /// is left of the roll. A larger range than the sum of rates leaves a part of the roll where
    /// nothing is picked and null comes back.
    /// </summary>
    private PuzzleDropData SelectDropData(float randRange)
    {
        PuzzleDropData selectedDropData = null;

        float choice = UnityEngine.Random.Range(0, randRange);

        for (int i = 0; i < puzzleDropDataSortedSimpleList.Count; i++)
        {
            PuzzleDropData rateData = puzzleDropDataSortedSimpleList[i];
            float rate = rateData.simpleDropRate;

            if (rate >= choice)
            {
                selectedDropData = rateData;
                break;
            }

            choice -= rate;
        }

        return selectedDropData;
    }

    public bool AttemptApplySimpleDrop(PuzzlePiece puzzlePiece)
    {
        if (puzzleDropDataSortedSimpleList.Count <= 0)
            return false;

        if (puzzlePiece.IsSpecialPiece)
            return false;

        PuzzleDropData selectedDropData = SelectDropDataWithFullRange();
        if (selectedDropData == null)
            return false;

        // Once a batch amount has been worked out for this entry, a simple drop only goes through
        // while that amount still has room, and it uses up one of that amount.
        if (selectedDropData.batchFillMoveAmountRemaining > 0)
        {
            selectedDropData.batchFillMoveAmountRemaining--;
        }
        else if (puzzleDropDataSortedNextMoveAmountList.Contains(selectedDropData))
        {
            return false;
        }

        ApplyDrop(puzzlePiece, selectedDropData, "simple");
        return true;
    }

    public void ApplyDrop(PuzzlePiece puzzlePiece, PuzzleDropData selectedDropData, string debugContext)
    {
        // This counts the drop against the current move's quota whether it came from a simple,
        // forced or batch drop. It stops at zero.
        if (selectedDropData.nextMoveAmountToDrop > 0)
        {
            selectedDropData.nextMoveAmountToDrop--;
        }

        UnityEngine.Transform parent = puzzlePiece.transform;
        UnityEngine.Animation basicsLayer = puzzlePiece.GetAnimLayer(PuzzlePiece.GemAnimLayer.Basic);
        if (basicsLayer != null)
        {
            parent = basicsLayer.transform;
        }

        PuzzleDropData.PuzzleValueData selectedValueData = selectedDropData.sortedValueDataList[0];
        if (selectedDropData.sortedValueDataList.Count > 1)
        {
            // The roll runs over the sum of the weights, and each weight is taken away until one
            // is larger than what is left. With weights 1 and 3 the lighter value comes up about a
            // quarter of the time. If nothing is chosen, the first (lightest) entry is kept.
            float weightChoice = UnityEngine.Random.Range(0, selectedDropData.valueDataWeightSum);
            for (int j = 0; j < selectedDropData.sortedValueDataList.Count; j++)
            {
                PuzzleDropData.PuzzleValueData weightData = selectedDropData.sortedValueDataList[j];
                float weight = weightData.tableValueData.weight;

                if (weight > weightChoice)
                {
                    selectedValueData = weightData;
                    break;
                }

                weightChoice -= weight;
            }
        }

        UnityEngine.GameObject badgeObj = Prefabber.Build(selectedValueData.puzzlePieceBadgePrefab, parent, true, false);
        CustomCollectionItemBadge itemBadge = badgeObj.GetComponent<CustomCollectionItemBadge>();

        int valueToAdd = selectedValueData.tableValueData.value;
        itemBadge.SetupBadge(puzzlePiece, selectedDropData.tableDropData.dropDataID, valueToAdd);
        // This counts badges made, not collected. The per-move and post-round amounts subtract
        // this, not what the player picked up.
        selectedDropData.numGeneratedInPuzzle++;
    }

    public void ReportPuzzleCollected(string itemID, int value)
    {
        PuzzleDropData dropData = null;
        puzzleDropDataDictionary.TryGetValue(itemID, out dropData);
        if (dropData == null)
            return;

        dropData.numCollectedInPuzzle++;
        dropData.totalValueCollectedInPuzzle += value;
    }

    private void OnPuzzlePresentationEvent(PuzzlePresentationEvent e)
    {
        if (e.type == PuzzlePresentationEvent.types.IntroBoardSetup)
        {
            SetupForStartPuzzle();
        }
    }

    /// <summary>
    /// Drop state is cleared before any early return, so a puzzle that is not eligible never keeps
    /// the last puzzle's drops.
    /// </summary>
    public void SetupForStartPuzzle()
    {
        ClearPuzzleDropValues();
        ClearEarnedPresData();

        GameEvent activeEvent = GameEventManager.get.activeEvent;
        if (activeEvent == null || activeEvent.m_CustomCollection != this)
        {
            return;
        }

        // Custom levels never get collection drops.
        if (Game.Get.puzzleContext != null && Game.Get.puzzleContext.activeCustomLevelInfo != null)
        {
            return;
        }

        LevelInfo selectedLevelInfo = Game.Get.selected;

        if (!IsCurrentChapterSetEligible())
        {
            return;
        }

        if (!IsLevelEligible(selectedLevelInfo))
        {
            return;
        }

        PuzzleLevel puzzleLevel = Puzzle.get.puzzleLevelData.puzzleLevel;

        if (selectedLevelInfo == null || puzzleLevel == null)
            return;

        System.Collections.Generic.List<PuzzlePiece> allBadgeablePieceList = new System.Collections.Generic.List<PuzzlePiece>();
        foreach (PuzzlePiece iterPuzzlePiece in Puzzle.get.allPieces)
        {
            if (IsBadgeablePiece(iterPuzzlePiece))
            {
                allBadgeablePieceList.Add(iterPuzzlePiece);
            }
        }
        // The shuffle spreads badges across the board. It also makes the forced drop below land on
        // a random piece.
        AIUtils.Shuffle(allBadgeablePieceList);

        // Moves usually but not always available...
        puzzleDropOnlyDoSimple = puzzleLevel.isTimed;

        float globalDropScale = CalcGlobalDropScale(selectedLevelInfo);
        GeneratePuzzleDropDataList(selectedLevelInfo, globalDropScale);
        if (puzzleDropDataList.Count <= 0)
            return;

        SetupSortedSimpleList();

        // Results: build up the drops since we don't know what the next move will be, if there will be any.

        bool anyDropAddedFirstTime = false;
        foreach (PuzzlePiece iterPuzzlePiece in allBadgeablePieceList)
        {
            bool wasAdded = AttemptApplySimpleDrop(iterPuzzlePiece);
            anyDropAddedFirstTime = (wasAdded ? true : anyDropAddedFirstTime);
        }

        // If no piece got a badge, one is forced onto a random piece using the local range, so the
        // player almost always sees at least one.
        if (!anyDropAddedFirstTime)
        {
            // The designers want to find at least one good drop...
            PuzzleDropData dropDataForce = SelectDropDataWithLocalRange();

            if (dropDataForce != null)
            {
                if (allBadgeablePieceList.Count > 0)
                {
                    PuzzlePiece forcePuzzlePiece = allBadgeablePieceList[0];
                    ApplyDrop(forcePuzzlePiece, dropDataForce, "simple (forced!)");
                }
            }
        }

        // Per-move quotas are set after the starting badges, so those badges already count against
        // the expected amount.
        ResetMoveDropCalculations(puzzleLevel.m_Moves);

        for (int i = 0; i < puzzleDropDataList.Count; i++)
        {
            PuzzleDropData dropData = puzzleDropDataList[i];
            // The base amount and zero created are used here, so later extend moves scale from the
            // plain table rate, not from the noisy or already-used one.
            dropData.initialExpectedDropPerMoveBase = CalculateExpectedDropsPerMove(dropData.expectedCreateAmountBase, puzzleLevel.m_Moves, 0);
        }

        foreach (System.Collections.Generic.KeyValuePair<string, PuzzleDropData> pair in puzzleDropDataDictionary)
        {
            EarnedPresData presData = new EarnedPresData();
            presData.tableDropData = pair.Value.tableDropData;

            earnedPresDataDictionary[pair.Key] = presData;
        }
        // Earned data starts at zero for each drop type in this puzzle. CalcProgress fills it in,
        // and the level index shows which level it belongs to.
        earnedPresLevelIndex = selectedLevelInfo.levelIndex;
    }

    private void OnProgressRoundOverCalculated(ProgressRoundOverCalculated e)
    {
        // Collection progress only counts when the round was passed; failed attempts add nothing.
        if (e.m_PassedThisTime)
        {
            CalcProgress();
        }
    }

    private void OnPuzzleDestroyedEvent(PuzzleDestroyedEvent e)
    {
        PuzzleFinished();
    }

    #region Helper functions

    public void GetCollectedAndTotalCollectionItems(ref int nCollected, ref int nTotal)
    {
        // Both counts stay 0 when there is no active event or it has no collection.
        nCollected = nTotal = 0;
        GameEvent EvData = GameEventManager.get.activeEvent;

        if( EvData != null && EvData.m_CustomCollection != null )
        {
            foreach (var curTiers in EvData.m_Progress.collectionTierProgressList)
            {
                nCollected += curTiers.itemsCollected;
            }
            foreach (var tier in tierList)
            {
                nTotal += tier.requiredCollectibleAmount;
            }
        }
    }

    public void GetTotalCollectedAndCollectionItemsUpToTier(ref int nCollected, ref int nTierAmount, int tierToQuery = -1)
    {
        nCollected = nTierAmount = 0;
        GameEvent EvData = GameEventManager.get.activeEvent;

        if (EvData != null && EvData.m_CustomCollection != null)
        {
            //First let's figure out how many total items the user has collected throught all tiers
            foreach (var curTiers in EvData.m_Progress.collectionTierProgressList)
            {
                nCollected += curTiers.itemsCollected;
            }
            // Next let's iterate over all tiers the user has unlocked
            int nUnlockedTiers = tierToQuery != -1 ? tierToQuery : EvData.m_Progress.collectionActiveIndex;
            nUnlockedTiers += 1; //normalize from index to count
            nUnlockedTiers = UnityEngine.Mathf.Clamp(nUnlockedTiers, 0, tierList.Count);

            for(int i = 0; i < nUnlockedTiers; i++)
            {
                nTierAmount += tierList[i].requiredCollectibleAmount;
            }
        }
    }
    #endregion
}
