/*
 * Collects score from cleared pieces into pending buckets keyed by an integer ID, then flushes
 * each bucket in one go: a score pop is shown at a chosen position and the total is passed to the
 * puzzle's progress and move-complete events. Bucket 0 is created in Awake and lives as long as
 * the handler. Every other bucket is made by getID and removed by its flushScore. Callers fill a
 * bucket with scorePiece, scorePieces, scoreSpots or addScore before flushing it. Calls naming an
 * ID with no bucket are ignored.
 */
using UnityEngine;
using System.Collections.Generic;

public class PuzzleScoreHandler : MonoBehaviour
{
    /// <summary>
    /// Counts constructed handlers minus finalized ones, so it drops only when the garbage
    /// collector finalizes an instance, not when the component is destroyed.
    /// </summary>
    public static int ms_nInstanceCount = 0;

    /// <summary>
    /// One pending bucket: the summed score, the world positions used to centre the pop, and an
    /// optional fixed pop position.
    /// </summary>
    public class ScoreMonitor
    {
        public int pendingScore;
        public List<Vector3> pendingPieces = new List<Vector3>();
        public Vector3? positionOverride;
    }

    private ZEventBank m_EventBank;
    public Transform m_ScorePopParent;
    private UIScorePop.Pool m_UIScorePopPool;
    public UIScorePop m_ScorePopPrefab;

    private Dictionary<int, ScoreMonitor> m_scoreMonitors = new Dictionary<int, ScoreMonitor>();
    private int nextID = 1;

    private PuzzleScoreHandler()
    {
        ++ms_nInstanceCount;
    }
    ~PuzzleScoreHandler()
    {
        --ms_nInstanceCount;
    }

    void Awake()
    {
        if (Puzzle.get != null)
        {
            // The pop pool is only built when a puzzle exists; the puzzle's piece spacing is
            // passed to it.
            m_UIScorePopPool = new UIScorePop.Pool(m_ScorePopPrefab, m_ScorePopParent, Puzzle.get.m_PieceSpacing);
        }

        m_scoreMonitors.Add(0, new ScoreMonitor());
    }

    void OnEnable()
    {
        // The listener is registered on each enable and removed in OnDisable, so a disabled
        // handler ignores game-state endings.
        m_EventBank = new ZEventBank(
            ZEventBank.Listener<GameStateEndingEvent>(OnGameStateEndingEvent)
            );
    }

    void OnDisable()
    {
        m_EventBank.RemoveAll();
    }

    void OnGameStateEndingEvent(GameStateEndingEvent e)
    {
        if (m_UIScorePopPool != null)
        {
            // Clears every score pop still showing when the game state ends.
            m_UIScorePopPool.DestroyAll(false);
        }
    }
    public int getID()
    {
        // IDs start at 1 and only ever increase, so a new bucket never collides with bucket 0 or
        // with a bucket still pending.
        m_scoreMonitors.Add(nextID, new ScoreMonitor());
        return nextID++;
    }
    public void checkNoPending()
    {
    }


    public void setPopPosition(int ID, Vector3 pos)
    {
        if (!m_scoreMonitors.ContainsKey(ID))
            return;

        m_scoreMonitors[ID].positionOverride = pos;
    }


    public void scorePiece(PuzzlePiece pp, int ID = 0)
    {
        if (!m_scoreMonitors.ContainsKey(ID))
            return;

        if (!pp.scoreCounted)
        {
            // Example: base score 10 with splashBonus 2 gives 10 * 3 = 30; a piece matching an
            // active customer order is then multiplied by the configured multiplier, and a spot
            // marked multiplyPiece doubles the result again.
            int s = ScoreRes.Get.GetBaseScore(pp) * (1 + pp.splashBonus);
            if (Puzzle.get.puzzleLevelData.collectibleManager.collectible.MatchesActiveCustomerOrder(pp) > 0)
                s *= ScoreRes.Get.m_CustomerOrderMultiplier;

			if(pp.boardSpot != null && pp.boardSpot.multiplyPiece)
				s *= 2;

            m_scoreMonitors[ID].pendingScore += s;
            m_scoreMonitors[ID].pendingPieces.Add(pp.transform.position);
            pp.scoreCounted = true;
        }

        //can count a piece twice in a cascade, like column bomb clears every area clear too, so same piece would be in there twice,
        //if so, dont add it twice - maybe not worried about adding the same piece twice

        //pp.scoreCounted is conditional, but still best way
    }

    public void addScore(int score, int ID = 0, Vector3? pos = null)
    {
        if (!m_scoreMonitors.ContainsKey(ID))
            return;

        m_scoreMonitors[ID].pendingScore += score;
        // A position is optional here; without one the score still counts but does not move the
        // averaged pop position.
        if (pos != null)
            m_scoreMonitors[ID].pendingPieces.Add((Vector3)pos);
    }
    public void scorePieces(List<PuzzlePiece> pieces, int ID = 0)
    {
        foreach (var pp in pieces)
        {
            scorePiece( pp, ID );
        }
    }
    public void scoreSpots(List<BoardSpot> spots, int ID = 0)
    {
        foreach (var spot in spots)
        {
            if (spot.puzzlePiece != null)
                scorePiece(spot.puzzlePiece, ID);
        }
    }


    public void flushScore(int ID = 0, Vector3? positionOverride = null)
    {
        if (!m_scoreMonitors.ContainsKey(ID))
            return;

        // An empty bucket shows no pop and reports nothing; a non-zero bucket is still removed so
        // its ID is spent.
        if (m_scoreMonitors[ID].pendingScore == 0)
        {
            if (ID != 0)
                m_scoreMonitors.Remove(ID);
            return;
        }

        bool doPop = false;
        Vector3 popPosition = Vector3.zero;

        //you must give a position to center in, either in this, the monitor, or sum all the pieces together
        if (positionOverride != null)
        {
            popPosition = (Vector3) positionOverride;
            doPop = true;
        }
        else if (m_scoreMonitors[ID].positionOverride != null)
        {
            popPosition = (Vector3)m_scoreMonitors[ID].positionOverride;
            doPop = true;
        }
        else if ( m_scoreMonitors[ID].pendingPieces.Count > 0  && positionOverride == null)
        {
            if( m_scoreMonitors[ID].positionOverride == null)
            {
                foreach (var pos in m_scoreMonitors[ID].pendingPieces)
                {
                    popPosition += pos;
                }
                popPosition /= m_scoreMonitors[ID].pendingPieces.Count;
                doPop = true;
            }
        }

        if (doPop)
        {
            m_UIScorePopPool.Set(popPosition, m_scoreMonitors[ID].pendingScore);
        }

        Puzzle.get.progressEvent.AdjustScore(m_scoreMonitors[ID].pendingScore);

        if (Puzzle.get.moveCompleteEvent != null)
            Puzzle.get.moveCompleteEvent.AddScore(m_scoreMonitors[ID].pendingScore);

        // Bucket 0 is reset for reuse rather than removed.
        if (ID != 0)
            m_scoreMonitors.Remove(ID);
        else
        {
            m_scoreMonitors[0].pendingScore = 0;
            m_scoreMonitors[0].pendingPieces.Clear();
        }
    }


}
