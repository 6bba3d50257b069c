/*
 * Holds tunable score values as a resource that loads on first access through Get, and turns piece
 * modifier types and match counts into points. GetCreationPoints gives a fixed award for making a
 * special piece. CalcModBonusPoints scales a bonus with how many pieces a modifier destroyed.
 * GetBaseScore looks up a per-modifier base value and falls back to 10.
 */
using UnityEngine;
using System.Collections.Generic;

public class ScoreRes : SimpleRes<ScoreRes>
{

    [System.Serializable]
    public class ModScore
    {
        public PuzzlePieceMod.eTypes m_Type;
        public int m_Score;
    }

    public List<ModScore> m_BaseScores;

    public int m_ExtraPiece = 20;
    public int m_TouchBombTrigger = 10;

    public int m_RowClearCreation = 120;
    public int m_BombCreation = 120;
    public int m_ColorBombCreation = 200;
    public int m_TouchBombCreation = 175;
    public int m_SuperBombCreation = 50000;

    public int m_EggCollect = 250;
    public int m_CakeCollect = 1000;

    public int m_PathFinished = 750;

    public int m_FrostedSquare = 100;
    public int m_MovesLeftReward = 500;

    public int m_RowColFirstPieceDestroyed = 10;
    public int m_ColorBombPieceDestroyed = 20;

    public int m_CustomerOrderMultiplier = 2;

    /// <summary>
    /// Loads the "ScoreRes" resource on the first call and returns the held instance afterwards.
    /// </summary>
    public static ScoreRes Get
    {
        get
        {
            if (instance == null)
            {
                LoadInstance("ScoreRes",true);
            }
            return instance;
        }
    }

    public int GetCreationPoints(PuzzlePieceMod.eTypes type)
    {
        switch (type)
        {
            // Row and column clears share one creation value; any type not listed here scores 0.
            case PuzzlePieceMod.eTypes.RowClear:
            case PuzzlePieceMod.eTypes.ColumnClear:
                return m_RowClearCreation;
            case PuzzlePieceMod.eTypes.Bomb:
                return m_BombCreation;
            case PuzzlePieceMod.eTypes.ColorBomb:
                return m_ColorBombCreation;
            case PuzzlePieceMod.eTypes.TouchAIBomb:
                return m_TouchBombCreation;
        }
        return 0;
    }

    public int CalcModBonusPoints(PuzzlePieceMod.eTypes type, int count)
    {
        int score = 0;

        switch (type)
        {
            case PuzzlePieceMod.eTypes.RowAndColumnClear:
                // The count is reduced to (count - 1)/2 and then halved again with integer
                // division; for count 9 that gives 4, then 2.
                int crossMatches = ((count - 1)/2)/2;
                // The formula is (first + first/2 * n) * 2 * n; with the default 10 and n = 2 this
                // is (10 + 5*2) * 2 * 2 = 80.
                score = (m_RowColFirstPieceDestroyed + (m_RowColFirstPieceDestroyed/2)*crossMatches)*2*crossMatches;
                break;
            case PuzzlePieceMod.eTypes.RowClear:
            case PuzzlePieceMod.eTypes.ColumnClear:
                // With count 7, bonusMatches is 3, and with the default 10 the score is (10 + 15)
                // * 2 * 3 = 150; a count of 1 or 2 gives 0 and so no bonus.
                int bonusMatches = ((count - 1)/2);
                score = (m_RowColFirstPieceDestroyed + (m_RowColFirstPieceDestroyed/2)*bonusMatches)*2*bonusMatches;
                break;
            case PuzzlePieceMod.eTypes.FatRowClear:
            case PuzzlePieceMod.eTypes.FatColumnClear:
                // Halved once more, as for the row and column clear.
                bonusMatches = ((count - 1)/2)/2;
                score = (m_RowColFirstPieceDestroyed + (m_RowColFirstPieceDestroyed/2)*bonusMatches)*2*bonusMatches;
                break;
            case PuzzlePieceMod.eTypes.TripleRowClear:
            case PuzzlePieceMod.eTypes.TripleColumnClear:
                // Divided by three instead; count 13 gives 6, then 2.
                bonusMatches = ((count - 1)/2)/3;
                score = (m_RowColFirstPieceDestroyed + (m_RowColFirstPieceDestroyed/2)*bonusMatches)*2*bonusMatches;
                break;
            case PuzzlePieceMod.eTypes.ColorBomb:
            case PuzzlePieceMod.eTypes.ReplaceColorBomb:
                // With the default 20 and count 5, this evaluates to 20*5 - 1 = 99.
                score = m_ColorBombPieceDestroyed*count - 1;
                break;
        }

        return score;
    }

    public int GetBaseScore(PuzzlePiece pp)
    {
        if(pp.specialPieceLogicMod != null)
        {
            // The first entry whose type matches wins, so later duplicates are never used; pieces
            // without a special mod, or with an unlisted type, get 10.
            foreach(ModScore score in m_BaseScores)
            {
                if(score.m_Type == pp.specialPieceLogicMod.m_Type)
                {
                    return score.m_Score;
                }
            }
        }
        
        return 10;
    }
}
