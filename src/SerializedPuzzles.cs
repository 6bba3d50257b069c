/*
 * Holds a keyed list of PuzzleLevel objects; Destroy frees each one through Unity's
 * Object.Destroy, then drops the list.
 */
using System.Collections.Generic;
using UnityEngine;

public class SerializedPuzzles
{
    public string m_Key;
    public List<PuzzleLevel> m_Puzzles;

    public SerializedPuzzles()
    {
    }

    public void Destroy()
    {
        foreach (var puzzle in m_Puzzles)
        {
            UnityEngine.Object.Destroy(puzzle);
        }
        m_Puzzles = null;
    }
}
