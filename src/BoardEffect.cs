/*
 * Moves puzzle pieces under a grid of animated transforms while a board effect plays, then hands
 * them back. Play centres the m_Rows grid on a board coordinate, records the covered board spots
 * and attaches each occupied spot's piece unless only affected pieces are wanted, which join later
 * through AddAffectedPiece. AnimDone returns attached pieces to this object's parent and, unless
 * disabled, to their board spot positions; crWaitForFinish waits until that happens.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class BoardEffect : MonoBehaviour
{
    [Serializable]
    public class PieceTransform
    {
        private Vector3 m_vLocalPosition;
        private Vector3 m_vLocalScale;
        private Quaternion m_qLocalRotation;
    }

    [Serializable]
    public class TransformRow
    {
        public List<Transform> m_Columns;
    }

    public enum ERotation
    {
        Rot_0,
        Rot_90,
        Rot_180,
        Rot_270
    }

    public List<TransformRow> m_Rows;
    public int m_CenterRow;
    public int m_CenterCol;

    public bool m_AffectedPiecesOnly;
    public bool m_DoNotRestoreLocation;

    /// <summary>
    /// Grid cell, as column and row, that lines up with the coordinate passed to Play.
    /// </summary>
    CRPair m_crCenter;

    bool m_bAttach = false;
    private bool m_bPlaying = false;
    CRPair m_crStart;

    HashSet<BoardSpot> m_pSpots;
    List<PuzzlePiece> m_pPieces;

    private void Awake()
    {
        m_crCenter = new CRPair(m_CenterCol, m_CenterRow);
    }

    private void Start()
    {
    }

    public void AnimDone()
    {
        if (m_bPlaying)
        {
            foreach (PuzzlePiece pp in m_pPieces)
            {
                if (pp != null && pp.IsInBoardEffect)
                {
                    pp.transform.parent = transform.parent;
                    if (!m_DoNotRestoreLocation)
                    {
                        pp.transform.ResetLocal();
                        pp.transform.localPosition = pp.boardSpot.localPosition;
                    }
                }
            }

            m_bPlaying = false;
        }
    }

    public void Play(CRPair cr, ERotation eRotation)
    {
        m_pSpots = new HashSet<BoardSpot>();
        m_pPieces = new List<PuzzlePiece>();

        m_bPlaying = true;

        Puzzle puzzle = Puzzle.get;

        m_crStart = cr - m_crCenter;

        for (int iRow = 0; iRow < m_Rows.Count; ++iRow)
        {
            TransformRow row = m_Rows[iRow];
            for (int iCol = 0; iCol < row.m_Columns.Count; ++iCol)
            {
                CRPair crCur = m_crStart + new CRPair(iCol, iRow);
                BoardSpot spot = puzzle.GetBoardSpot(crCur);
                // Cells with no board spot are skipped.
                if (spot != null)
                {
                    m_pSpots.Add(spot);

                    if (spot.puzzlePiece != null && !m_AffectedPiecesOnly)
                    {
                        Attach(spot.puzzlePiece, row.m_Columns[iCol]);
                    }
                }
            }
        }
    }

    public IEnumerator crWaitForFinish()
    {
        while (m_bPlaying)
        {
            yield return null;
        }
    }

    public void AddAffectedPiece(PuzzlePiece pp)
    {
        if (pp == null)
        {
            return;
        }

        // Only pieces on a spot covered by the current Play are attached, at the grid cell
        // matching their offset from m_crStart.
        if (m_pSpots.Contains(pp.boardSpot))
        {
            CRPair relativeCRPairPos = (pp.coordinates - m_crStart);
            Attach(pp, m_Rows[relativeCRPairPos.row].m_Columns[relativeCRPairPos.col]);
        }
    }

    void Attach(PuzzlePiece pp, Transform t)
    {
        // A piece already marked as in a board effect is not attached again.
        if (!pp.IsInBoardEffect)
        {
            m_pPieces.Add(pp);
            pp.IsInBoardEffect = true;

            pp.transform.parent = t;
			pp.transform.ResetLocal();			

            // Counters this object's local scale, so a scale of 2 gives the piece 0.5.
            Vector3 s = transform.localScale;
            pp.transform.localScale = new Vector3(1 / s.x, 1 / s.y, 1 / s.z);
        }
    }
}
