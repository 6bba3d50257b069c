namespace MatchThree
{
    using UnityEngine;

    /// <summary>
    /// Enum of match types.
    /// </summary>
    public enum EMatchType
    {
        /// <summary>
        /// None is -1 so Match_3 starts at 0, letting the real types index arrays sized by Count.
        /// </summary>
        None = -1,
        Match_3,        /// VERTICAL or HORIZONTAL
        Match_Square,   /// Square of 4
        Match_4_Row,    /// 4 in a Row HORIZONTAL
        Match_4_Col,    /// 4 in a Column VERTICAL
        Match_L,        /// TOP LEFT L shape (can be rotated 90 degrees)
        Match_T,        /// TOP T (can be rotated 90 degrees)
        /// <summary>
        /// Match_5 covers both directions in one value, unlike the split 4-match types.
        /// </summary>
        Match_5,        /// 5 in a Row (HORIZONTAL) OR a Column (VERTICAL)
        Match_SuperT,   /// TOP T
        /// <summary>
        /// Count must stay last; its value equals the number of real match types, here 8.
        /// </summary>
        Count
    }

    /// <summary>
    /// As a struct it is copied on assignment, so setting ppCreated on a copy leaves the original
    /// unchanged.
    /// </summary>
    public struct SSpecialPiece
    {
        public PuzzlePiece.eMatchingPieceType ePieceType;   /// Piece to replace with.
        public PuzzlePieceMod.eTypes modType;                  /// Type of mod to replace with
        public PuzzlePiece ppPrefab;                            /// Piece prefab to replace with
        public GameObject spPrefab;                             /// Special Piece prefab to replace with
        public bool bMergeSpecialPieces;
        public bool bInstantTrigger;                            /// Special Pieces created this way are instantly triggered
        /// <summary>
        /// Only meaningful for boards laid out in advance; elsewhere the position comes from the
        /// match.
        /// </summary>
        public CRPair crTarget;                                 /// Where the special piece is going to appear. Used for pre-built static boards
        /// <summary>
        /// Filled after creation; leave it unset when building the struct.
        /// </summary>
        public PuzzlePiece ppCreated;                           /// After special piece is created it is stored here. don't fill this in unless you know what you are doing!
    }
}
