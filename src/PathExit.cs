/*
 * Places an exit spanning two stacked board spots and keeps the board's bookkeeping in step with
 * it. Setup records the bottom coordinate, derives the top one, positions the object and registers
 * both spots. Destroy undoes that registration, then spawns the break effect and removes the
 * object. Registration clears any piece on either spot, marks both spots as path and raises a fill
 * counter on the cells between them.
 */
using UnityEngine;
using System.Collections.Generic;

public class PathExit : MonoBehaviour
{
    //
    // Layout
    //


    // Vfx
    public ParticleSystem m_DoorBreakEffect;


    // Anims
    public Animator m_Animator;


    // Variables
    CRPair m_crBottom;
    CRPair m_crTop;    



    //
    // Properties
    //
    public CRPair coords
    {
        get { return m_crBottom; }
    }


    public int length
    {
        get; set;
    }








    //
    // Main
    //

    public void Setup(GameObject pf, CRPair crBottom)
    {
        m_crBottom = crBottom;
        // The top spot is the bottom coordinate moved by one top-neighbour step.
        m_crTop = m_crBottom + CRPair.GetRelative(CRPair.eRelatives.top);

        // position
        BoardSpot spot = Puzzle.get.GetBoardSpot(m_crBottom);
        Vector3 spotPos = spot.localPosition;
        // The prefab's own local offset is added to the spot position, so any offset set on the
        // prefab is kept.
        spotPos += pf.transform.localPosition;
        transform.localPosition = spotPos;


        // add to board
        AddToBoard();
    }

    public void TriggerShake()
    {
        // shake cage
        m_Animator.SetTrigger("shake");
    }

    public void TriggerExitOpen()
    {
        zAudioController.Play("PathDoorOpen");
        m_Animator.SetTrigger("exit");
    }


    // puzzle registration
    void AddToBoard()
    {
        // add exit to board list
        BoardSpot spotTop = Puzzle.get.GetBoardSpot(m_crTop);
        BoardSpot spotBottom = Puzzle.get.GetBoardSpot(m_crBottom);

        // check if there's pieces on the spot
        List<BoardSpot> safeSpots = new List<BoardSpot>() { spotTop, spotBottom };

        // A piece with HasSPL is moved off by a coroutine that is given both exit spots; any other
        // piece is killed.
        if (spotTop.puzzlePiece != null)
        {
            if (spotTop.puzzlePiece.HasSPL)
                StartCoroutine(PuzzlePiece.crDisplacePiece(spotTop.puzzlePiece, safeSpots));
            else
                spotTop.puzzlePiece.Die();
        }
        if (spotBottom.puzzlePiece != null)
        {
            if (spotBottom.puzzlePiece.HasSPL)
                StartCoroutine(PuzzlePiece.crDisplacePiece(spotBottom.puzzlePiece, safeSpots));
            else
                spotBottom.puzzlePiece.Die();
        }


        spotTop.ForceAddPath();
        spotBottom.ForceAddPath();




        // dynamic cells
        List<BoardCell> cells = Puzzle.get.GetBoardCells(m_crTop, m_crBottom);
        // customFilled is a counter, so each increment here must be matched by the decrement in
        // RemoveFromBoard. Null cells are skipped.
        foreach (BoardCell cell in cells)
        {
            if (cell != null)
                cell.customFilled++;
        }
    }

    void RemoveFromBoard()
    {
        BoardSpot spotTop = Puzzle.get.GetBoardSpot(m_crTop);
        BoardSpot spotBottom = Puzzle.get.GetBoardSpot(m_crBottom);

        spotTop.ClearPath();
        spotBottom.ClearPath();



        // dynamic cells
        List<BoardCell> cells = Puzzle.get.GetBoardCells(m_crTop, m_crBottom);
        foreach (BoardCell cell in cells)
        {
            if (cell != null)
                cell.customFilled--;
        }
    }


    /// <summary>
    /// Call only after Setup, since this reads the coordinates that Setup stores.
    /// </summary>
    public void Destroy()
    {
        RemoveFromBoard();

        // create vfx
        Prefabber.Build(m_DoorBreakEffect.gameObject, transform);


        ZDestroy.Destroy(gameObject);
    }
}
