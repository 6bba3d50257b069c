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
    /// A switch never set up has no expansion (-1), which TriggerExpansion ignores.
    /// </summary>
    void Awake()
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
