/*
 * Holds at most one pending level index and flag between puzzles: SetQueuedPuzzle replaces any
 * earlier value, and PopQueuedPuzzle hands it out once, then returns null until it is set again.
 */
using UnityEngine;

public class QueuedPuzzle
{
    public QueuedPuzzle(int nLevelIndex, bool bViralGate)
    {
        this.nLevelIndex = nLevelIndex;
        this.bViralGate = bViralGate;
    }

    public int nLevelIndex { get; private set; }
    public bool bViralGate { get; private set; }
}

public static class PuzzleToPuzzleFlowManager
{
    private static QueuedPuzzle m_pQueuedPuzzle;

    public static void SetQueuedPuzzle(int nLevelIndex, bool bViralGate)
    {
        m_pQueuedPuzzle = new QueuedPuzzle(nLevelIndex, bViralGate);
    }

    public static QueuedPuzzle PopQueuedPuzzle()
    {
        QueuedPuzzle pQueuedPuzzle = m_pQueuedPuzzle;
        m_pQueuedPuzzle = null;
        return pQueuedPuzzle;
    }
}
