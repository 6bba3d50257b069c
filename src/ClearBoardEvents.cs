/*
 * Two events that each carry the PuzzlePiece they concern, one for a to-go box selection and one
 * for a hit count change. The piece is fixed at construction.
 */
using UnityEngine;

// --------------------------------------------------------------
public class ToGoBoxSelectionEvent : ZGameEvent 
{
    public ToGoBoxSelectionEvent( PuzzlePiece pp )
    {
        puzzlePiece = pp;
    }

    public PuzzlePiece puzzlePiece { get; private set; }
}

// --------------------------------------------------------------
public class ToGoBoxHitCountChangeEvent : ZGameEvent 
{
    public ToGoBoxHitCountChangeEvent( PuzzlePiece pp )
    {
        puzzlePiece = pp;
    }

    public PuzzlePiece puzzlePiece { get; private set; }
}
