using UnityEngine;

public class BoardExpandSwitch : MonoBehaviour
{
	public int boardExpandIndex
    {
        get;
        private set;
    }

    private PuzzlePiece m_pp;

    // ------------------------------------------------
    // MonoBehaviour overrides 

    public BoardExpandSwitch()
    {
    }

    /// <summary>
    /// Unity does not call a method named OnAwake by itself, so this runs only if something calls
    /// it; otherwise boardExpandIndex starts at 0.
    /// </summary>
    void OnAwake()
    {
        boardExpandIndex = -1;
    }

    void OnDestroy()
    {
        // Destroying the switch fires its expansion, with whatever index Setup gave it.
        BoardExpansionManager.TriggerExpansion(boardExpandIndex);
    }

    // ------------------------------------------------
    // Public Interface

    public void Setup(PuzzlePiece pp, string sParam)
    {
        m_pp = pp;
        // sParam must be an integer string, or this throws.
        boardExpandIndex = System.Convert.ToInt32(sParam);
    }

};
