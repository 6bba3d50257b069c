/*
 * Holds display data for each objective type and decides whether a shortfall is small enough to
 * count as close. IsClose first compares the amount with the type's threshold. While a Puzzle is
 * loaded, it can then veto closeness from the live collectible state. GameRes exposes these
 * entries and returns the first one that matches a type.
 */
using System;
using UnityEngine;

[Serializable]
public class ObjectiveInfo
{
    public PuzzleLevel.CollectibleRequirement.CTypes m_Type;
    public GameObject m_Prefab;
    public int m_CloseAmount;
    public string[] m_WinMessages;
    public string[] m_FailMessages;
    public QuantityRangeStrings[] m_CloseFailMessages;

    /// <summary>
    /// Example for CustomerOrder with m_CloseAmount 5: amount 3 passes the threshold, but if the
    /// first two sub-requirements have 10 and 7 left, their sum of 17 exceeds 15, so the result is
    /// false.
    /// </summary>
    public bool IsClose(int amount)
    {
        if (amount > m_CloseAmount)
        {
            return false;
        }

        // With no active Puzzle, only the amount test applies.
        if (Puzzle.get != null)
        {
            Collectible neededCollectible = Puzzle.get.puzzleLevelData.collectibleManager.collectible;
            switch (m_Type)
            {
                case PuzzleLevel.CollectibleRequirement.CTypes.Egg:
                    {
                        if (neededCollectible.activeSubs != null)
                        {
                            if (neededCollectible.activeSubs.Count > 0)
                            {
                                // An egg goal is not close when its first sub-requirement has no
                                // droppers visible on the board.
                                if (neededCollectible.activeSubs[0].DroppersVisibleOnBoard() == 0)
                                    return false;
                            }
                        }
                        break;
                    }

                case PuzzleLevel.CollectibleRequirement.CTypes.CustomerOrder:
                    {
                        if (neededCollectible.activeSubs != null)
                        {
                            if (neededCollectible.activeSubs.Count > 0)
                            {
                                if (neededCollectible.activeSubs[0].left > 15 ||
                                    (neededCollectible.activeSubs.Count > 1 && neededCollectible.activeSubs[0].left + neededCollectible.activeSubs[1].left > 15))
                                    return false;
                            }
                        }
                        break;
                    }
            }
        }

        return true;
    }
};

public class GameRes : MonoBehaviour
{
    [Header("Objectives")]
    public ObjectiveInfo[] m_ObjectiveMaterials;

    [Header("Incentivized Login")]
    public string m_IncentivizedLoginPrefab;

	void Start ()
    {
	}

    public ObjectiveInfo GetObjectiveInfo(PuzzleLevel.CollectibleRequirement.CTypes m_ObjectiveType)
    {
        // Linear scan: if two entries share a type, the first wins, and null is returned when none
        // match.
        foreach(ObjectiveInfo objInfo in m_ObjectiveMaterials)
        {
            if(objInfo.m_Type == m_ObjectiveType)
            {
                return objInfo;
            }
        }
        return null;
    }
}
