/*
 * Runs a multi-day challenge event: ParseHashtable validates an event definition from a hashtable,
 * builds its challenges and two weighted reward pools, flags listed asset bundles for fetching,
 * then restores saved progress for the event's unique ID. After that, a single index walks the
 * challenge list, and three pending flags gate play. A finished challenge waits for its reward to
 * be collected, the next one waits until its day has arrived, and the last one leads to a gold
 * reward that completes the event. Puzzle start, success and failure hooks reach the current
 * challenge only when no flag is pending. Each state change is written back into one JSON list,
 * stored under a single user key locally and on the server, that holds every event's progress.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

//THE DailyChallengeEvent gives the user a series of challenges, a new one becoming available each day
public class DailyChallengeEvent
{
    // Members use for serialization support
    private const double DAILY_CHALLENGE_EVENT_MANAGER_SYSTEM_VERSION = 1;
    /// <summary>
    /// Keys read from the event definition hashtable and from each challenge and reward entry
    /// inside it.
    /// </summary>
    private const string CHALLENGES_KEY = "Challenges";
    private const string STAT_TYPE_KEY = "StatType";
    private const string REQUIRED_AMOUNT_KEY = "RequiredAmount";
    private const string REWARD_AMOUNT_KEY = "RewardAmount";
    private const string COLLECT_ITEMS_ON_FAIL_KEY = "CollectItemsOnFail";
    private const string EVENT_COMPLETE_REWARD_AMOUNT_KEY = "EventCompleteRewardAmount";
    private const string NORMAL_REWARDS_KEY = "NormalRewards";
    private const string GOLD_REWARDS_KEY = "GoldRewards";
    private const string REWARD_TYPE_KEY = "RewardType";
    private const string REWARD_QUANTITY_KEY = "RewardQuantity";
    private const string REWARD_PERCENTAGE_KEY = "RewardPercentage";
    private const string LAUNCH_POPUP_PREFAB_KEY = "LaunchPopupPrefab";
    private const string MAP_BUTTON_PREFAB_KEY = "MapButtonPrefab";
    private const string MAP_INFO_POPUP_PREFAB_KEY = "MapInfoPopupPrefab";
    private const string INT_EXTRA_DATA_KEY = "IntExtraData";
    private const string STRING_EXTRA_DATA_KEY = "StringExtraData";
    /// <summary>
    /// Keys of the per-event progress record that LoadDailyChallengeEventProgress reads and
    /// SaveDailyChallengeEventProgress writes.
    /// </summary>
    public const string CHALLENGE_SAVE_DATA_KEY = "ChallengeSaveData";
    public const string CHALLENGE_CURRENT_AMOUNT_KEY = "ChallengeCurrentAmount";
    public const string CHALLENGE_INDEX_KEY = "ChallengeIndex";
    public const string PENDING_REWARD_KEY = "PendingReward";
    public const string PENDING_GOLD_REWARD_KEY = "PendingGoldReward";
    public const string PENDING_NEXT_CHALLENGE_WHEN_DATE_VALID_KEY = "PendingNextChallengeWhenDateValid";
    public const string CHALLENGE_COMPLETED_KEY = "ChallengeCompleted";
    public const string HAS_SEEN_LAUNCH_POPUP_KEY = "HasSeenLaunchPopup";

    /// <summary>
    /// Starts at zero and is set from the definition, where it must be at least 1 to parse; a
    /// matching saved record overwrites it and saving writes it back.
    /// </summary>
    private double m_dSystemVersion = 0;
    private string m_sUniqueID;
    public DateTime m_StartDate;
    public DateTime m_EndDate;
    /// <summary>
    /// Challenges in definition order, one per day; entries that fail validation are dropped, so
    /// positions follow only the surviving entries.
    /// </summary>
    private List<DailyChallenge> m_Challenges = new List<DailyChallenge>();
    private int m_nEventCompleteRewardAmount;
    /// <summary>
    /// Weighted pools used by DetermineUniqueRewards: normal rewards after ordinary challenges,
    /// gold rewards once at event completion.
    /// </summary>
    private List<DailyChallengeReward> m_NormalRewards = new List<DailyChallengeReward>();
    private List<DailyChallengeReward> m_GoldRewards = new List<DailyChallengeReward>();
    public string[] m_sAssetBundles {get; private set; }
    public int m_nMinLevel {get; private set; }
    public bool m_bCollectItemsOnFail {get; private set; }

    //We are waiting for user to collect reward.
    public bool m_bPendingReward { get; private set; }
    public bool m_bPendingGoldReward { get; private set; }
    /// <summary>
    /// Set when a normal reward is collected before the next challenge's day has arrived;
    /// ActivateChallengeEvent later starts that challenge once the date passes.
    /// </summary>
    public bool m_bPendingNextChallengeWhenDateValid { get; private set; }
    public bool m_bCompleted { get; private set; }
    /// <summary>
    /// Position of the current challenge, from 0 up to the challenge count; it equals the count
    /// only after CollectReward's last-challenge branch, which also sets the gold reward pending.
    /// </summary>
    private int m_nChallengeIndex = 0;

    public string m_sLaunchPopupPrefab { get; private set; }
    public string m_sMapButtonPrefab { get; private set; }
    public string m_sMapInfoPopupPrefab { get; private set; }
    /// <summary>
    /// Not set anywhere in this class; it is only carried through load and save.
    /// </summary>
    public bool m_bHasSeenLaunchPopup;

    //Takes the incoming hashtable and parses it then stores everything into member variables for this instance
    public bool ParseHashtable(Hashtable oChallengeEventInfo)
    {
        //First make sure there is a version number for which we expect to parse
        m_dSystemVersion = oChallengeEventInfo.ExtractValue("SystemVersion", 0.0);
        // A missing version reads as 0.0, so definitions without one are rejected here along with
        // those below the supported version.
        if (m_dSystemVersion < DAILY_CHALLENGE_EVENT_MANAGER_SYSTEM_VERSION)
        {
            return false;
        }

        m_sUniqueID = oChallengeEventInfo.ExtractValue("UniqueID", string.Empty);
        if (string.IsNullOrEmpty(m_sUniqueID))
        {
            return false;
        }

        m_nMinLevel = oChallengeEventInfo.ExtractValue("MinLevel",0);

        // MinValue serves as the not-found marker: if the date is still MinValue after the call,
        // the definition is rejected.
        m_StartDate = DateTime.MinValue;
        LiveOpsCommon.GetDateTimeFromJSON(oChallengeEventInfo, "StartDate", ref m_StartDate, false);
        if (m_StartDate == DateTime.MinValue)
        {
            return false;
        }

        m_EndDate = DateTime.MinValue;
        LiveOpsCommon.GetDateTimeFromJSON(oChallengeEventInfo, "EndDate", ref m_EndDate, false);
        if (m_EndDate == DateTime.MinValue)
        {
            return false;
        }

        // Optional: without an AssetBundles array the field stays null and no bundles are flagged.
        // Non-string entries become null through the as cast and are skipped when flagging.
        ArrayList oAssetBundles = null;
        JSONHelper.TryGetArray(oChallengeEventInfo, "AssetBundles", ref oAssetBundles);
        if (oAssetBundles != null)
        {
            m_sAssetBundles = new string[oAssetBundles.Count];
            for (int i = 0; i < oAssetBundles.Count; i++)
            {
                string sAssetBundles = oAssetBundles[i] as string;
                m_sAssetBundles[i] = sAssetBundles;
            }
        }

        //Challenge Stuff
        ArrayList oChallenges = null;
        if (oChallengeEventInfo.ContainsKey(CHALLENGES_KEY))
        {
            oChallenges = oChallengeEventInfo[CHALLENGES_KEY] as ArrayList;
        }

        if (oChallenges != null)
        {
            // A foreach with a Hashtable loop variable casts each element, so a non-hashtable
            // entry throws an InvalidCastException rather than being skipped.
            foreach (Hashtable oHashTable in oChallenges)
            {
                DailyChallenge dc = TryGetChallengeData(oHashTable);
                if (dc != null)
                {
                    m_Challenges.Add(dc);
                }
            }
        }
        // At least one valid challenge, a positive event-complete reward amount and at least one
        // valid reward in each pool are required; any failure rejects the whole definition.
        if (m_Challenges.Count < 1)
            return false;

        // Defaults to true when the key is absent, so failed puzzles still bank items unless the
        // definition turns this off.
        m_bCollectItemsOnFail = oChallengeEventInfo.ExtractValue(COLLECT_ITEMS_ON_FAIL_KEY, true);

        m_nEventCompleteRewardAmount = oChallengeEventInfo.ExtractValue(EVENT_COMPLETE_REWARD_AMOUNT_KEY, 0);
        if (m_nEventCompleteRewardAmount < 1)
            return false;

        ArrayList oNormalRewards = null;
        if (oChallengeEventInfo.ContainsKey(NORMAL_REWARDS_KEY))
        {
            oNormalRewards = oChallengeEventInfo[NORMAL_REWARDS_KEY] as ArrayList;
        }

        if (oNormalRewards != null)
        {
            foreach (Hashtable oHashTable in oNormalRewards)
            {
                DailyChallengeReward dcr = TryGetChallengeRewardData(oHashTable);
                if (dcr != null)
                {
                    m_NormalRewards.Add(dcr);
                }
            }
        }
        if (m_NormalRewards.Count < 1)
            return false;

        ArrayList oGoldRewards = null;
        if (oChallengeEventInfo.ContainsKey(GOLD_REWARDS_KEY))
        {
            oGoldRewards = oChallengeEventInfo[GOLD_REWARDS_KEY] as ArrayList;
        }

        if (oGoldRewards != null)
        {
            foreach (Hashtable oHashTable in oGoldRewards)
            {
                DailyChallengeReward dcr = TryGetChallengeRewardData(oHashTable);
                if (dcr != null)
                {
                    m_GoldRewards.Add(dcr);
                }
            }
        }
        if (m_GoldRewards.Count < 1)
            return false;

        m_sLaunchPopupPrefab = oChallengeEventInfo.ExtractValue(LAUNCH_POPUP_PREFAB_KEY, string.Empty);
        m_sMapButtonPrefab = oChallengeEventInfo.ExtractValue(MAP_BUTTON_PREFAB_KEY, string.Empty);
        m_sMapInfoPopupPrefab = oChallengeEventInfo.ExtractValue(MAP_INFO_POPUP_PREFAB_KEY, string.Empty);

        // Bundles are flagged only after every validation has passed, so a rejected definition
        // requests no fetches.
        if (m_sAssetBundles != null)
        {
            foreach (String s in m_sAssetBundles)
            {
                if (string.IsNullOrEmpty(s) == false)
                {
                    ZAssetBundleSystem.SetFetch(s, true);
                }
            }
        }

        // Progress is loaded last because it indexes into m_Challenges and matches saved records
        // by m_sUniqueID, both of which are set above.
        LoadDailyChallengeEventProgress();

        return true;
    }

    private DailyChallenge TryGetChallengeData(Hashtable oDict)
    {
        DailyChallenge dc = TryCreateChallenge(oDict);
        if (dc != null)
            return dc;

        return null;
    }

    private DailyChallenge TryCreateChallenge(Hashtable oDict)
    {
        // A missing StatType falls back to the string for None, which rejects the entry; a name
        // that matches no enum member makes Enum.Parse throw instead.
        Stat.StatType eStatType = (Stat.StatType)Enum.Parse(typeof(Stat.StatType),
                    oDict.ExtractValue(STAT_TYPE_KEY, Stat.StatType.None.ToString()));
        if (eStatType == Stat.StatType.None)
            return null;

        // RequiredAmount must be at least 1. RewardAmount defaults to 1 and is the number of
        // distinct normal rewards drawn when this challenge's reward is collected.
        double nRequiredAmount = oDict.ExtractValue(REQUIRED_AMOUNT_KEY, 0.0);
        if (nRequiredAmount < 1)
            return null;

        int nRewardAmount = oDict.ExtractValue(REWARD_AMOUNT_KEY, 1);
        if (nRewardAmount < 1)
            return null;

        // Extra data is optional and passed to the challenge unchecked.
        int nIntExtraData = oDict.ExtractValue(INT_EXTRA_DATA_KEY, 0);
        string sStringExtraData = oDict.ExtractValue(STRING_EXTRA_DATA_KEY, string.Empty);

        DailyChallenge dc = new DailyChallenge(this, eStatType, nRequiredAmount, nRewardAmount, nIntExtraData, sStringExtraData);
        return dc;
    }

    private DailyChallengeReward TryGetChallengeRewardData(Hashtable oDict)
    {
        DailyChallengeReward dcr = TryCreateChallengeReward(oDict);
        if (dcr != null)
            return dcr;

        return null;
    }

    private DailyChallengeReward TryCreateChallengeReward(Hashtable oDict)
    {
        // Same pattern as the stat type: an absent RewardType parses to invalid and the entry is
        // dropped.
        zFriendFlixUser.GiftTypes eRewardType = (zFriendFlixUser.GiftTypes)Enum.Parse(typeof(zFriendFlixUser.GiftTypes),
                    oDict.ExtractValue(REWARD_TYPE_KEY, zFriendFlixUser.GiftTypes.invalid.ToString()));
        if (eRewardType == zFriendFlixUser.GiftTypes.invalid)
            return null;

        // Kept as a double here; GiveRewards truncates it to an int, so 2.9 gives 2.
        double dRewardQuantity = oDict.ExtractValue(REWARD_QUANTITY_KEY, 0.0);
        if (dRewardQuantity < 1)
            return null;

        // This is the reward's slice of the roll in AddUniqueReward.
        double dRewardPercentage = oDict.ExtractValue(REWARD_PERCENTAGE_KEY, 0.0);
        if (dRewardPercentage < 1.0) // Don't allow percentages below 1, RNG doesn't support it currently.
            return null;

        DailyChallengeReward dcr = new DailyChallengeReward(eRewardType, dRewardQuantity, dRewardPercentage);
        return dcr;
    }

    /// <summary>
    /// Activates the current challenge only when nothing is pending. If the event was waiting and
    /// the day has arrived, StartNextChallenge re-enters this method with the wait cleared.
    /// Example: with index 1 waiting and the start date plus two days passed, the index becomes 2
    /// and challenge 2 is activated.
    /// </summary>
    public void ActivateChallengeEvent()
    {
        if (m_bPendingReward == false && m_bPendingGoldReward == false && m_bPendingNextChallengeWhenDateValid == false)
        {
            m_Challenges[m_nChallengeIndex].ActivateChallenge();
        }

        if (m_bPendingNextChallengeWhenDateValid && DateForNextChallengeValid())
        {
            StartNextChallenge();
        }

        SaveDailyChallengeEventProgress();
    }

    public void ChallengeComplete(DailyChallenge dc)
    {
        // Completing the last challenge goes straight to the gold reward, and earlier ones wait
        // for CollectReward. The current index decides this, not the DailyChallenge argument,
        // which is unused.
        if (m_nChallengeIndex == m_Challenges.Count - 1)
        {
            m_bPendingGoldReward = true;
        }
        else
        {
            m_bPendingReward = true;
        }

        SaveDailyChallengeEventProgress();
    }

    public void CollectReward()
    {
        // Draws the current challenge's RewardAmount distinct rewards from the normal pool. If
        // that exceeds the pool size, the list is empty and nothing is given, but the pending flag
        // is still cleared.
        List<DailyChallengeReward> Rewards = DetermineUniqueRewards(m_Challenges[m_nChallengeIndex].m_nRewardAmount, m_NormalRewards);
        GiveRewards(Rewards);
        m_bPendingReward = false;

        // With 5 challenges, index 4 moves to 5 with the gold reward pending. Index 1 instead
        // starts challenge 2 if the start date plus two days has passed, or else sets the wait
        // flag.
        if (m_nChallengeIndex + 1 == m_Challenges.Count)
        {
            m_nChallengeIndex++;
            m_bPendingGoldReward = true;
        }
        else if (DateForNextChallengeValid())
        {
            StartNextChallenge();
        }
        else
        {
            m_bPendingNextChallengeWhenDateValid = true;
        }

        SaveDailyChallengeEventProgress();
    }

    private DateTime GetDateForNextChallenge()
    {
        // The challenge after index n unlocks n+1 whole days after the start date, so index 0
        // unlocks its successor at start plus one day; the start date's time of day carries over.
        return m_StartDate.AddDays(m_nChallengeIndex + 1);
    }

    public TimeSpan GetTimeUntilNextChallenge()
    {
        // Negative once that moment has passed; local time is used here, as in
        // DateForNextChallengeValid.
        return GetDateForNextChallenge() - DateTime.Now;
    }

    public bool DateForNextChallengeValid()
    {
        // Strictly later: at exactly the unlock moment this is still false.
        return (DateTime.Now > GetDateForNextChallenge());
    }

    public void StartNextChallenge()
    {
        // The index has to advance before ActivateChallengeEvent runs so that the new challenge is
        // the one activated. The pending flag is cleared before that call, so it activates the new
        // challenge and does not start another one.
        m_nChallengeIndex++;
        m_bPendingNextChallengeWhenDateValid = false;
        ActivateChallengeEvent();
        SaveDailyChallengeEventProgress();
    }

    public void CollectGoldReward()
    {
        // Draws m_nEventCompleteRewardAmount distinct gold rewards. Completion is saved before the
        // manager is notified, so the stored record already shows it.
        List<DailyChallengeReward> Rewards = DetermineUniqueRewards(m_nEventCompleteRewardAmount, m_GoldRewards);
        GiveRewards(Rewards);
        m_bPendingGoldReward = false;
        m_bCompleted = true;
        SaveDailyChallengeEventProgress();
        DailyChallengeEventManager.instance.DailyChallengeEventComplete();
    }

    //This will determine rewards that will be given. 
    //It will not store duplicates or go over 100%
    private List<DailyChallengeReward> DetermineUniqueRewards(int nRewardAmount, List<DailyChallengeReward> DCRList)
    {
        // Asking for more rewards than the pool holds returns an empty list; otherwise
        // AddUniqueReward would keep looping for a unique reward that cannot exist.
        List<DailyChallengeReward> rewardIndices = new List<DailyChallengeReward>();
        //Make sure that we have enough rewards to give the user amount requested
        if (nRewardAmount > DCRList.Count)
        {
            return rewardIndices;
        }

        // Each call adds at most one reward and can add none, so the result may be shorter than
        // requested.
        for (int i = 0; i < nRewardAmount; i++)
        {
            AddUniqueReward(ref rewardIndices, DCRList);
        }

        return rewardIndices;
    }

    private void AddUniqueReward(ref List<DailyChallengeReward> rewardIndices, List<DailyChallengeReward> DCRList)
    {
        bool bFoundUniqueReward = false;
        // The roll ceiling is the larger of 100 and the pool's percentage sum. Example:
        // percentages 40 and 30 sum to 70, so the ceiling stays 100 and a roll above 70 matches no
        // reward.
        float fRandMax = (float)Math.Max(100.0, DCRList.Sum(r => r.m_dRewardPercentage));
        //Keep trying to add a reward until we find one that isn't in the list already
        while (bFoundUniqueReward == false)
        {
            // Random.Range with floats includes both ends, so fRand falls in 1..100 (1..sum when
            // the percentages sum past 100, so that every reward can be drawn) and each reward's
            // RewardPercentage acts as a cumulative slice of that range. For example,
            // percentages 50, 30, 20 give slices up to 50, up to 80 and up to 100.
            float fRand = UnityEngine.Random.Range(1.0f, fRandMax);
            int i;
            double dMaxPercentage = 0;
            // Adds percentages until the running total reaches the roll; i ends as the chosen
            // reward, or as Count when the roll exceeds the total.
            for (i = 0; i < DCRList.Count; i++)
            {
                dMaxPercentage += DCRList[i].m_dRewardPercentage;
                if ((double)fRand <= dMaxPercentage)
                {
                    break;
                }
            }

            // Safeguard against the rare scenario that rng equals less than 100 but the list of rewards has a max less than 100 because the maxcount
            // cut off the list. There is no way to make rng equal the max percentage AND less than 100 though which can cause unexpected behaviors.
            if (i == DCRList.Count)
            {
                // Such a draw ends this call with nothing added, and DetermineUniqueRewards does
                // not retry. With 40 and 30 above, a roll of 85 yields one reward fewer.
                return;
            }

            // An already picked reward triggers a fresh roll, so one collection never gives the
            // same reward twice.
            if (rewardIndices.Contains(DCRList[i]) == false)
            {
                rewardIndices.Add(DCRList[i]);
                bFoundUniqueReward = true;
            }
        }
    }

    #region Save Load Progress
    public void LoadDailyChallengeEventProgress()
    {
        // All events share one stored JSON array under this key, and each element is one event's
        // record, found by UniqueID.
        string jsonData = zCurrentUser.instance.getString("DailyChallengeEventSaveData", string.Empty, UserDataStore.LocalAndServer);
        if (string.IsNullOrEmpty(jsonData) == false)
        {
            //This should be a list of dictionaries
            var DailyChallengeEventsProgress = ZMiniJSON.Decode(jsonData, ZMiniJSON.EJSONNumberDecoding.eDecodeAsDouble) as ArrayList;
            // Only the first record with this UniqueID is applied; if none matches, the parse
            // defaults remain, which are index 0 with all flags false.
            foreach (Hashtable hashdict in DailyChallengeEventsProgress)
            {
                if (string.Equals(hashdict.ExtractValue("UniqueID", string.Empty), m_sUniqueID))
                {
                    m_dSystemVersion = hashdict.ExtractValue("SystemVersion", 0.0);
                    m_sUniqueID = hashdict.ExtractValue("UniqueID", string.Empty);

                    ArrayList oChallengeSaveData = null;
                    JSONHelper.TryGetArray(hashdict, CHALLENGE_SAVE_DATA_KEY, ref oChallengeSaveData);
                    if (oChallengeSaveData != null)
                    {
                        // Saved amounts are matched to challenges by position, one entry per
                        // parsed challenge; a null entry leaves that challenge's amount unchanged.
                        for (int i = 0; i < m_Challenges.Count; i++)
                        {
                            Hashtable ChallengeHashtable = oChallengeSaveData[i] as Hashtable;
                            if (ChallengeHashtable != null)
                            {
                                m_Challenges[i].m_dCurrentAmount = ChallengeHashtable.ExtractValue(CHALLENGE_CURRENT_AMOUNT_KEY, 0.0);
                            }
                        }
                    }

                    // Absent keys fall back to index 0 and false flags.
                    m_nChallengeIndex = hashdict.ExtractValue(CHALLENGE_INDEX_KEY, 0);

                    m_bPendingReward = hashdict.ExtractValue(PENDING_REWARD_KEY, false);
                    m_bPendingGoldReward = hashdict.ExtractValue(PENDING_GOLD_REWARD_KEY, false);
                    m_bPendingNextChallengeWhenDateValid = hashdict.ExtractValue(PENDING_NEXT_CHALLENGE_WHEN_DATE_VALID_KEY, false);
                    m_bCompleted = hashdict.ExtractValue(CHALLENGE_COMPLETED_KEY, false);
                    m_bHasSeenLaunchPopup = hashdict.ExtractValue(HAS_SEEN_LAUNCH_POPUP_KEY, false);
                    break;
                }
            }
        }
    }

    public void SaveDailyChallengeEventProgress()
    {
        // Starts empty so that, with nothing stored, the list ends up holding only this event's
        // new record.
        ArrayList DailyChallengeEventsProgress = new ArrayList();
        bool bFoundEventProgress = false;

        //First query to see if we have anything previously stored
        string jsonData = zCurrentUser.instance.getString("DailyChallengeEventSaveData", string.Empty, UserDataStore.LocalAndServer);

        //if we found something try to find ourselves in the data
        if (string.IsNullOrEmpty(jsonData) == false)
        {
            //This should be a list of dictionaries
            DailyChallengeEventsProgress = ZMiniJSON.Decode(jsonData, ZMiniJSON.EJSONNumberDecoding.eDecodeAsDouble) as ArrayList;
            // The matching record is updated in place inside the decoded list, so other events'
            // records are written back unchanged.
            foreach (Hashtable hashdict in DailyChallengeEventsProgress)
            {
                if (string.Equals(hashdict.ExtractValue("UniqueID", string.Empty), m_sUniqueID))
                {
                    hashdict["SystemVersion"] = m_dSystemVersion;
                    hashdict["UniqueID"] = m_sUniqueID;

                    //Store Challenge saving stuff.
                    ArrayList oChallengeSaveData = new ArrayList();
                    // Amounts are stored by challenge position, the order
                    // LoadDailyChallengeEventProgress reads them in.
                    foreach (DailyChallenge dc in m_Challenges)
                    {
                        Hashtable Challenge = new Hashtable();
                        Challenge[CHALLENGE_CURRENT_AMOUNT_KEY] = dc.m_dCurrentAmount;
                        oChallengeSaveData.Add(Challenge);
                    }
                    hashdict[CHALLENGE_SAVE_DATA_KEY] = oChallengeSaveData;

                    hashdict[CHALLENGE_INDEX_KEY] = m_nChallengeIndex;
                    hashdict[PENDING_REWARD_KEY] = m_bPendingReward;
                    hashdict[PENDING_GOLD_REWARD_KEY] = m_bPendingGoldReward;
                    hashdict[PENDING_NEXT_CHALLENGE_WHEN_DATE_VALID_KEY] = m_bPendingNextChallengeWhenDateValid;
                    hashdict[CHALLENGE_COMPLETED_KEY] = m_bCompleted;
                    hashdict[HAS_SEEN_LAUNCH_POPUP_KEY] = m_bHasSeenLaunchPopup;

                    bFoundEventProgress = true;
                    break;
                }
            }
        }
        //Couldn't find data for this event so just add this instance
        if (bFoundEventProgress == false)
        {
            // No record matched this UniqueID, so one with the same fields is built and appended.
            var EventProgressToStore = new Hashtable();
            EventProgressToStore.Add("SystemVersion", m_dSystemVersion);
            EventProgressToStore.Add("UniqueID", m_sUniqueID);

            EventProgressToStore[CHALLENGE_INDEX_KEY] = m_nChallengeIndex;
            EventProgressToStore[PENDING_REWARD_KEY] = m_bPendingReward;
            EventProgressToStore[PENDING_GOLD_REWARD_KEY] = m_bPendingGoldReward;
            EventProgressToStore[PENDING_NEXT_CHALLENGE_WHEN_DATE_VALID_KEY] = m_bPendingNextChallengeWhenDateValid;
            EventProgressToStore[CHALLENGE_COMPLETED_KEY] = m_bCompleted;
            EventProgressToStore[HAS_SEEN_LAUNCH_POPUP_KEY] = m_bHasSeenLaunchPopup;

            //Store Challenge saving stuff.
            var ChallengeSaveData = new ArrayList();
            foreach (DailyChallenge dc in m_Challenges)
            {
                Hashtable Challenge = new Hashtable();
                Challenge[CHALLENGE_CURRENT_AMOUNT_KEY] = dc.m_dCurrentAmount;
                ChallengeSaveData.Add(Challenge);
            }
            EventProgressToStore[CHALLENGE_SAVE_DATA_KEY] = ChallengeSaveData;
            DailyChallengeEventsProgress.Add(EventProgressToStore);
        }

        //Now store new list of event progress
        jsonData = ZMiniJSON.Encode(DailyChallengeEventsProgress, false);
        // Writes the whole list back, replacing the stored value for every event; an empty
        // encoding skips the write.
        if (string.IsNullOrEmpty(jsonData) == false)
            zCurrentUser.instance.setString("DailyChallengeEventSaveData", jsonData, UserDataStore.LocalAndServer);
    }
    #endregion

    /// <summary>
    /// While the gold reward is pending the index may equal the challenge count; the pending check
    /// keeps this hook from indexing the list then.
    /// </summary>
    public void PuzzleSuccess()
    {
        if (m_bPendingReward == false && m_bPendingGoldReward == false && m_bPendingNextChallengeWhenDateValid == false)
        {
            m_Challenges[m_nChallengeIndex].BankItems();
        }
    }
    public void PuzzleFailed()
    {
        // Failed puzzles bank items only when the definition allows it, under the same pending
        // check.
        if (m_bCollectItemsOnFail && m_bPendingReward == false && m_bPendingGoldReward == false && m_bPendingNextChallengeWhenDateValid == false)
        {
            m_Challenges[m_nChallengeIndex].BankItems();
        }
    }
    public void PuzzleStart()
    {
        if (m_bPendingReward == false && m_bPendingGoldReward == false && m_bPendingNextChallengeWhenDateValid == false)
        {
            m_Challenges[m_nChallengeIndex].EmptyBank();
        }
    }

    //Rewards are given immediately here for now.
    private void GiveRewards(List<DailyChallengeReward> Rewards)
    {
        // Builds every gift first, then queues them all with the UI, each with the same fixed
        // title string.
        List<GiftParameters> oGiftsToStore = new List<GiftParameters>();
        foreach (DailyChallengeReward dcr in Rewards)
        {
            GiftParameters gift = new GiftParameters(dcr.m_RewardType, (int)dcr.m_dRewardQuantity, "#MapReward_PostCollect_Title");
            oGiftsToStore.Add(gift);
        }

        foreach (GiftParameters gift in oGiftsToStore)
        {
            UIGlobal.instance.EnqueueGift(gift);
        }
    }

    public int GetChallengeCount()
    {
        return m_Challenges.Count;
    }

    public int GetChallengeIndex()
    {
        return m_nChallengeIndex;
    }

    public DailyChallenge GetCurrentChallenge()
    {
        // Returns null once the index has moved past the last challenge, which happens when the
        // gold stage begins.
        if (m_nChallengeIndex < m_Challenges.Count)
        {
            return m_Challenges[m_nChallengeIndex];
        }
        return null;
    }
}
