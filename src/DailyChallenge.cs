/*
 * Tracks one daily challenge, which is progress toward a required amount of a single stat, fed by
 * a StatWatcher once ActivateChallenge registers it as a listener. Each stat update is filtered by
 * stat type. It is then either credited at once, for the two friend-related stats, or only held in
 * a bank until BankItems moves the bank into the current amount. AddAmountToCurrent clamps
 * progress to the requirement; when the requirement is reached, it unregisters from the watcher
 * and reports to the parent DailyChallengeEvent. The parent is also asked to save progress after
 * every change. The objective text and the icon prefab are resolved once, in the constructor.
 */
using System;
using UnityEngine;

public class DailyChallenge : IStatListener
{
    #region Public
    /// <summary>
    /// This is the folder under a Resources directory from which GetObjectiveIconPrefab loads
    /// challenge icons.
    /// </summary>
    private const string ICON_RESOURCE_PATH = "ChallengeIcons/";

    public Stat.StatType m_StatType { get; private set; }
    public double m_dRequiredAmount { get; private set; }
    /// <summary>
    /// Progress so far. AddAmountToCurrent keeps it at or below m_dRequiredAmount, which is what
    /// lets completion be detected by exact equality.
    /// </summary>
    public double m_dCurrentAmount = 0.0;
    public int m_nRewardAmount { get; private set; }
    /// <summary>
    /// These extra parameters mean different things per stat type: the minimum stack size for
    /// CreateFrostingPopperWithStack, and an eMatchingPieceType name for CollectSingleGem.
    /// </summary>
    public int m_nIntExtraData { get; private set; }
    public string m_sStringExtraData { get; private set; }
    public string m_sObjectiveString { get; private set; }
    public GameObject m_oObjectiveIconPrefab { get; private set; }
    #endregion

    #region Private
    /// <summary>
    /// Set by ActivateChallenge. It stays null when no watcher exists for the stat, and it is only
    /// unregistered from when non-null.
    /// </summary>
    private StatWatcher m_StatWatcher = null;
    private DailyChallengeEvent m_ParentEvent = null;
    /// <summary>
    /// Holds the sum of every accepted increment since the last EmptyBank. It is the figure shown
    /// on the HUD counter and the amount that BankItems credits.
    /// </summary>
    private double m_dBankedAmount = 0;
    #endregion

    #region Public Functions
    /// <summary>
    /// The fields are assigned before the two lookups because both lookups read m_StatType and the
    /// extra data. For CollectSingleGem, sStringExtraData must be an eMatchingPieceType name:
    /// Enum.Parse throws ArgumentNullException on null and ArgumentException on an unknown name.
    /// </summary>
    public DailyChallenge(DailyChallengeEvent dce, Stat.StatType st, double dRequiredAmount, int nRewardAmount, int nExtraDataAmount, string sStringExtraData)
    {
        m_StatType = st;
        m_dRequiredAmount = dRequiredAmount;
        m_nRewardAmount = nRewardAmount;
        m_ParentEvent = dce;
        m_nIntExtraData = nExtraDataAmount;
        m_sStringExtraData = sStringExtraData;
        m_sObjectiveString = GetObjectiveString();
        m_oObjectiveIconPrefab = GetObjectiveIconPrefab();
    }

    /*IStatListener*/
    void IStatListener.UpdateListener(double dValueIncrement, int nIntExtraData, string sStringExtraData)
    {
        // The StatWatcher calls this with each increment and its extra data, and rejected updates
        // return before touching either total. As an example of the stack filter, with
        // m_nIntExtraData of 4, an update carrying a stack of 3 is ignored, while 4 or more is
        // accepted.
        if (m_StatType == Stat.StatType.CreateFrostingPopperWithStack && FrostingPopperStackTooSmall(nIntExtraData))
        {
            return;
        }
        // A single-gem update only counts when its piece type matches the challenge's piece type.
        if (m_StatType == Stat.StatType.CollectSingleGem && !SingleGemIsValid(sStringExtraData))
        {
            return;
        }
        // Friend-related stats count toward progress immediately, while puzzle stats reach
        // m_dCurrentAmount only later, through BankItems. Both kinds still add to the bank below.
        if (!this.StatIsPuzzleRelated())
        {
            AddAmountToCurrent(dValueIncrement);
        }
        m_dBankedAmount += dValueIncrement;

        // The label is updated only when a UIGameHUD instance is available; otherwise the update
        // just skips it.
        if(UIGameHUD.get)
        {
            UIGameHUD.get.m_DailyChallengeCountLabel.text = m_dBankedAmount.ToString();
        }
    }

    /// <summary>
    /// Every stat type except HelpFriendsWithLifeLine and SendFriendHearts is treated as puzzle
    /// related.
    /// </summary>
    private bool StatIsPuzzleRelated()
    {
        bool bIsPuzzleRelated = true;

        if(m_StatType == Stat.StatType.HelpFriendsWithLifeLine || m_StatType == Stat.StatType.SendFriendHearts)
        {
            bIsPuzzleRelated = false;
        }

        return bIsPuzzleRelated;        
    }

    private bool FrostingPopperStackTooSmall(int nExtraData)
    {
        bool bStackTooSmall = false;
        if (nExtraData < m_nIntExtraData)
        {
            bStackTooSmall = true;
        }
        return bStackTooSmall;
    }

    /// <summary>
    /// Accepts the update only when both names are non-empty and parse to the same piece type. An
    /// empty value on either side rejects it without parsing, and a non-empty unknown name makes
    /// Enum.Parse throw; the parse is case-sensitive.
    /// </summary>
    private bool SingleGemIsValid(string sExtraData)
    {
        bool bSingleGemIsValid = false;

        if(!string.IsNullOrEmpty(sExtraData) && !string.IsNullOrEmpty(m_sStringExtraData))
        {
            PuzzlePiece.eMatchingPieceType pieceTypeUpdate = (PuzzlePiece.eMatchingPieceType)Enum.Parse(typeof(PuzzlePiece.eMatchingPieceType), sExtraData);
            PuzzlePiece.eMatchingPieceType pieceTypeChallenge = (PuzzlePiece.eMatchingPieceType)Enum.Parse(typeof(PuzzlePiece.eMatchingPieceType), m_sStringExtraData);
            if(pieceTypeUpdate == pieceTypeChallenge)
            {
                bSingleGemIsValid = true;
            }
        }

        return bSingleGemIsValid;
    }

    public void ActivateChallenge()
    {
        // The watcher is looked up by stat type, and this challenge registers itself as a listener
        // only if a watcher is found.
        m_StatWatcher = StatWatcherManager.instance.FindWatcher(m_StatType);
        if (m_StatWatcher != null)
        {
            m_StatWatcher.AddListener(this);
        }
        // Progress is saved whether or not a watcher was found.
        m_ParentEvent.SaveDailyChallengeEventProgress();
    }

    /// <summary>
    /// Credits the whole bank to progress through the clamping and completion check in
    /// AddAmountToCurrent. The bank itself is left as it is until EmptyBank is called.
    /// </summary>
    public void BankItems()
    {
        AddAmountToCurrent(m_dBankedAmount);
    }

    public void EmptyBank()
    {
        m_dBankedAmount = 0.0;
    }

    /// <summary>
    /// The amount is clamped first and then checked. For example, with a requirement of 50 and a
    /// current amount of 45, adding 10 gives 55, which is clamped to 50; that equals the
    /// requirement, so the listener is removed and the parent is told the challenge is complete. A
    /// save follows every call, whether or not the challenge completed.
    /// </summary>
    public void AddAmountToCurrent(double dAmountToAdd)
    {
        m_dCurrentAmount += dAmountToAdd;
        m_dCurrentAmount = Math.Min(m_dCurrentAmount, m_dRequiredAmount);
        if (m_dCurrentAmount == m_dRequiredAmount)
        {
            if (m_StatWatcher != null)
            {
                m_StatWatcher.RemoveListener(this);
            }
            m_ParentEvent.ChallengeComplete(this);
        }
        m_ParentEvent.SaveDailyChallengeEventProgress();
    }
    #endregion

    #region Private
    /// <summary>
    /// Builds the display text from the stat type. Every text starts with the "[PH]" marker, and a
    /// stat type without a case here yields an empty string.
    /// </summary>
    private string GetObjectiveString()
    {
        string sObjective = string.Empty;

        switch(m_StatType)
        {
            case Stat.StatType.CollectSingleGem:
                string sGemColorString = string.Empty;
                // The piece type name is parsed again here, so construction throws for a
                // CollectSingleGem challenge that lacks a valid piece type name.
                PuzzlePiece.eMatchingPieceType pieceType = (PuzzlePiece.eMatchingPieceType)Enum.Parse(typeof(PuzzlePiece.eMatchingPieceType), m_sStringExtraData);
                switch(pieceType)
                {
                    case PuzzlePiece.eMatchingPieceType.p1:
                        sGemColorString = "yellow";
                    break;
                    case PuzzlePiece.eMatchingPieceType.p2:
                        sGemColorString = "red";
                    break;
                    case PuzzlePiece.eMatchingPieceType.p3:
                        sGemColorString = "green";
                    break;
                    case PuzzlePiece.eMatchingPieceType.p4:
                        sGemColorString = "blue";
                    break;
                    case PuzzlePiece.eMatchingPieceType.p5:
                        sGemColorString = "purple";
                    break;
                    case PuzzlePiece.eMatchingPieceType.p6:
                        sGemColorString = "pink";
                    break;
                }
                // A piece type outside p1 to p6 leaves the colour word empty, so the text then has
                // no colour in it.
                sObjective = "[PH] Collect " + sGemColorString + " basic gems";
            break;
            case Stat.StatType.DestroyBlockers:
                sObjective = "[PH] Destroy blockers";
            break;
            case Stat.StatType.TriggerColorBombs:
                sObjective = "[PH] Trigger stars";
            break;
            case Stat.StatType.CollectAnyGem:
                sObjective = "[PH] Collect any basic gem";
            break;
            case Stat.StatType.TriggerFrostingPoppers:
                sObjective = "[PH] Trigger frosting poppers";
            break;
            case Stat.StatType.CompleteLevels:
                sObjective = "[PH] Complete levels";
            break;
            case Stat.StatType.EarnStars:
                sObjective = "[PH] Earn stars";
            break;
            case Stat.StatType.EarnPoints:
                sObjective = "[PH] Earn points";
            break;
            case Stat.StatType.BreakCages:
                sObjective = "[PH] Break Cages";
            break;
            case Stat.StatType.ActivateLineBoosters:
                sObjective = "[PH] Activate line boosters";
            break;
            case Stat.StatType.ActivateBombs:
                sObjective = "[PH] Activate bombs";
            break;
            case Stat.StatType.CreateFrostingPopperWithStack:
                // The text includes the minimum stack size, so extra data of 4 gives a text ending
                // in "stack 4".
                sObjective = "[PH] Create frosting poppers with stack " + m_nIntExtraData.ToString();
            break;
            case Stat.StatType.CombinePowerups:
                sObjective = "[PH] Combine powerups";
            break;
            case Stat.StatType.SendFriendHearts:
                sObjective = "[PH] Send hearts to friends";
            break;
            case Stat.StatType.HelpFriendsWithLifeLine:
                sObjective = "[PH] Help friends using life line";
            break;
        }

        return sObjective;
    }

    /// <summary>
    /// Picks a prefab name from the stat type and loads it from ChallengeIcons/ with
    /// Resources.Load; for example, DestroyBlockers loads "ChallengeIcons/pf_DestroyBlockers". An
    /// unmatched stat type or piece type leaves the name empty, so nothing is loaded and null is
    /// returned. Resources.Load also returns null when no asset exists at the path.
    /// </summary>
    private GameObject GetObjectiveIconPrefab()
    {
        GameObject oIconPrefab = null;

        string sResourcePath = string.Empty;
        string sChallengeIconName = string.Empty;
        switch (m_StatType)
        {
            // The single-gem icon is chosen per piece type, p1 to p6, matching the same cases as
            // the colour mapping in GetObjectiveString.
            case Stat.StatType.CollectSingleGem:
                PuzzlePiece.eMatchingPieceType pieceType = (PuzzlePiece.eMatchingPieceType)Enum.Parse(typeof(PuzzlePiece.eMatchingPieceType), m_sStringExtraData);
                switch (pieceType)
                {
                    case PuzzlePiece.eMatchingPieceType.p1:
                        sChallengeIconName = "pf_CollectSingleGem_p1";
                        break;
                    case PuzzlePiece.eMatchingPieceType.p2:
                        sChallengeIconName = "pf_CollectSingleGem_p2";
                        break;
                    case PuzzlePiece.eMatchingPieceType.p3:
                        sChallengeIconName = "pf_CollectSingleGem_p3";
                        break;
                    case PuzzlePiece.eMatchingPieceType.p4:
                        sChallengeIconName = "pf_CollectSingleGem_p4";
                        break;
                    case PuzzlePiece.eMatchingPieceType.p5:
                        sChallengeIconName = "pf_CollectSingleGem_p5";
                        break;
                    case PuzzlePiece.eMatchingPieceType.p6:
                        sChallengeIconName = "pf_CollectSingleGem_p6";
                        break;
                }
                break;
            case Stat.StatType.DestroyBlockers:
                sChallengeIconName = "pf_DestroyBlockers";
                break;
            case Stat.StatType.TriggerColorBombs:
                sChallengeIconName = "pf_TriggerColorBombs";
                break;
            case Stat.StatType.CollectAnyGem:
                sChallengeIconName = "pf_CollectAnyGem";
                break;
            case Stat.StatType.TriggerFrostingPoppers:
                sChallengeIconName = "pf_TriggerFrostingPoppers";
                break;
            case Stat.StatType.CompleteLevels:
                sChallengeIconName = "pf_CompleteLevels";
                break;
            case Stat.StatType.EarnStars:
                sChallengeIconName = "pf_EarnStars";
                break;
            case Stat.StatType.EarnPoints:
                sChallengeIconName = "pf_EarnPoints";
                break;
            case Stat.StatType.BreakCages:
                sChallengeIconName = "pf_BreakCages";
                break;
            case Stat.StatType.ActivateLineBoosters:
                sChallengeIconName = "pf_ActivateLineBoosters";
                break;
            case Stat.StatType.ActivateBombs:
                sChallengeIconName = "pf_ActivateBombs";
                break;
            case Stat.StatType.CreateFrostingPopperWithStack:
                sChallengeIconName = "pf_CreateFrostingPopperWithStack";
                break;
            case Stat.StatType.CombinePowerups:
                sChallengeIconName = "pf_CombinePowerups";
                break;
            case Stat.StatType.SendFriendHearts:
                sChallengeIconName = "pf_SendFriendHearts";
                break;
            case Stat.StatType.HelpFriendsWithLifeLine:
                sChallengeIconName = "pf_HelpFriendsWithLifeLine";
                break;
        }
        if (!string.IsNullOrEmpty(sChallengeIconName))
        {
            sResourcePath = ICON_RESOURCE_PATH + sChallengeIconName;
            oIconPrefab = Resources.Load<GameObject>(sResourcePath);
        }

        return oIconPrefab;

    }
    #endregion
}
