/*
 * Finds matches on a match-three board in two stages. First it collapses every row and column into
 * runs of two or more matching pieces. Then it combines those runs into T, L, straight and square
 * match blocks. CSimpleBoard is a flat snapshot of the puzzle's spots that the analyzer changes
 * for a moment during a test: a swap or fill alters the snapshot, the affected row and column runs
 * are rebuilt, the match check runs, and the test is undone and the same runs are rebuilt again.
 * The span lines, the match-block list and the used-spot flags are shared state reused by each
 * query, so calls depend on one another and the incremental queries assume spans already describe
 * the current snapshot.
 */
using UnityEngine;
using System.Collections.Generic;

namespace MatchThree
{
	/// <summary>
	/// Holds reusable span buffers sized by the constructor's rows and columns; queries that build
	/// spans or blocks overwrite them, so one instance serves one board at a time.
	/// </summary>
	public class CBoardAnalyzer
	{
		/// <summary>
		/// Flattened copy of one board spot's piece state, so match, swap and merge checks read
		/// plain fields instead of querying the piece and spot each time.
		/// </summary>
		public class CSimpleSpot
		{
			private enum EFlags : byte
			{
				Valid = 1,
				Blocked = 2,
				Combo = 2,
				MatchAll = 2,
				Moveable = 2,
				Moving = 2,
			}

			/// <summary>
			/// Piece the spot was last set from; kept even when the spot is not valid, and read
			/// directly by the span builders through GetPiece.
			/// </summary>
			public PuzzlePiece m_pp;
			public PuzzlePiece.eMatchingTypes m_eMatchingType;
			public PuzzlePiece.eMatchingPieceType m_eMatchingPieceType;
			/// <summary>
			/// Gate for the remaining fields: the board's match, swap, merge and tap checks test it
			/// before reading them, because Set leaves them at their earlier values when it is
			/// false.
			/// </summary>
			public bool m_bIsValid;
			public bool m_bIsBlocked;
			public bool m_bIsComboPiece;
			public bool m_bIsMatchAllPiece;
			public bool m_bIsTapToActivate;
			public bool m_bIsMoveable;
			public bool m_bIsMoving;

			public CSimpleSpot()
			{
			}

			/// <summary>
			/// Uses the spot's own piece and passes the spot so the blocked and moveable flags are
			/// refreshed too.
			/// </summary>
			public void SetFromBoardSpot(BoardSpot bs, bool bSpecialPieceOnly)
			{
				Set(bs.puzzlePiece, bs, bSpecialPieceOnly);
			}

			/// <summary>
			/// bs may be null, as in a fill test; then the blocked and moveable flags keep whatever
			/// the spot held before.
			/// </summary>
			public void Set(PuzzlePiece pp, BoardSpot bs, bool bSpecialPieceOnly = false)
			{
				m_pp = pp;
				// A spot is valid only for a present, available piece that is not already queued
				// for a hit; with bSpecialPieceOnly, pieces that are not special merge pieces are
				// also rejected.
				m_bIsValid = (m_pp != null) && m_pp.IsAvailable && !m_pp.IsQueuedForHit && (m_pp.IsSpecialMergePiece || !bSpecialPieceOnly);

				if (m_bIsValid)
				{
					m_eMatchingType = m_pp.m_MatchingType;
					m_eMatchingPieceType = m_pp.m_MatchingPieceType;
					m_bIsComboPiece = m_pp.IsComboPiece;
					m_bIsMatchAllPiece = m_pp.IsMatchAllPiece;
					m_bIsTapToActivate = m_pp.IsTapToActivate;
					// Pieces still animating count as moving, so callers can exclude them from
					// swaps and from match tests that disallow moving pieces.
					m_bIsMoving = m_pp.IsMoving || m_pp.IsAnimatingTo;

					if (bs != null)
					{
						m_bIsBlocked = bs.blocked;
						m_bIsMoveable = bs.swappable;
					}
				}
			}
		};

		public class CSimpleBoard // For getting around free Slots, Blockers, and removed pieces
		{
			public int m_nNumColumns;
			public int m_nNumRows;
			public int m_nNumSpots;
			public CSimpleSpot[] m_pSpots; // Index = y * Colunms + x

			/// <summary>
			/// Incremented by each constructor and decremented only when the garbage collector
			/// finalizes an instance, so it also counts unreachable boards not yet collected.
			/// </summary>
			public static int ms_nInstanceCount = 0;

			/// <summary>
			/// Only one swap and one fill test can be active at a time; these indices are what the
			/// matching End call uses to undo the test.
			/// </summary>
			private bool m_bSwapTest;
			private int m_nSwapFromIndex;
			private int m_nSwapToIndex;

			private bool m_bFillTest;
			private int m_nFillIndex;

			public CSimpleBoard()
			{
				++ms_nInstanceCount;
			}

			~CSimpleBoard()
			{
				--ms_nInstanceCount;
			}

			/// <summary>
			/// Allocates one spot per cell and then fills them; pPuzzle.board is read with the same
			/// index, so its layout must be the same row-major rows times columns.
			/// </summary>
			public void Build(Puzzle pPuzzle)
			{
				m_nNumRows = pPuzzle.rows;
				m_nNumColumns = pPuzzle.cols;
				m_nNumSpots = m_nNumRows * m_nNumColumns;

				m_pSpots = new CSimpleSpot[m_nNumSpots];
				for (int i = 0; i < m_nNumSpots; ++i)
				{
					CSimpleSpot pSpot = new CSimpleSpot();
					m_pSpots[i] = pSpot;
				}

				Fill(pPuzzle);
			}

			/// <summary>
			/// Refreshes every spot in place from the live puzzle; the spot objects are reused, not
			/// reallocated.
			/// </summary>
			public void Fill(Puzzle pPuzzle, bool bSpecialPieceOnly = false)
			{
				for (int i = 0; i < m_nNumSpots; ++i)
				{
					UpdateSpot(i, pPuzzle, bSpecialPieceOnly);
				}
			}

			public void UpdateSpot(CRPair cr, Puzzle pPuzzle, bool bSpecialPieceOnly = false)
			{
				int i = CalcIndex(cr);
				UpdateSpot(i, pPuzzle, bSpecialPieceOnly);
			}

			/// <summary>
			/// Updates whichever spot object currently sits at the index, which during a swap test
			/// is the one swapped into that cell.
			/// </summary>
			private void UpdateSpot(int nIndex, Puzzle pPuzzle, bool bSpecialPieceOnly)
			{
				CSimpleSpot cSpot = m_pSpots[nIndex];
				BoardSpot bs = pPuzzle.board[nIndex];
				cSpot.SetFromBoardSpot(bs, bSpecialPieceOnly);
			}

			/// <summary>
			/// Row-major index: with 9 columns, row 2 column 3 gives 2 * 9 + 3 = 21. There is no
			/// bounds check, so callers use OnBoard first where a pair may be off the board.
			/// </summary>
			public int CalcIndex(CRPair cr)
			{
				return cr.row * m_nNumColumns + cr.col;
			}

			public int CalcIndex(int nCol, int nRow)
			{
				return nRow * m_nNumColumns + nCol;
			}

			public bool OnBoard(CRPair cr)
			{
				if (cr.row >= m_nNumRows) return false;
				if (cr.col >= m_nNumColumns) return false;
				if (cr.row < 0) return false;
				if (cr.col < 0) return false;
				return true;
			}

			/// <summary>
			/// Full swap rule: both spots must pass the stopped-swap test and neither piece may be
			/// moving.
			/// </summary>
			public bool CanPiecesSwap(int nIndex0, int nIndex1)
			{
				CSimpleSpot ss0 = m_pSpots[nIndex0];
				CSimpleSpot ss1 = m_pSpots[nIndex1];

				if (!CanPiecesSwapWhenStopped(nIndex0, nIndex1)) return false;
				if (ss0.m_bIsMoving || ss1.m_bIsMoving) return false;

				return true;
			}

			/// <summary>
			/// Ignores movement, so a swap test can include pieces still falling or animating.
			/// </summary>
			public bool CanPiecesSwapWhenStopped(int nIndex0, int nIndex1)
			{
				CSimpleSpot ss0 = m_pSpots[nIndex0];
				CSimpleSpot ss1 = m_pSpots[nIndex1];
				if (!ss0.m_bIsValid || !ss1.m_bIsValid) return false;
				if (ss0.m_bIsBlocked || ss1.m_bIsBlocked) return false;
				if (!ss0.m_bIsMoveable || !ss1.m_bIsMoveable) return false;

				return true;
			}

			/// <summary>
			/// Decides whether two spots join the same run. Nonmatching pieces never match, a
			/// multimatching piece matches any valid partner that is not nonmatching, and otherwise
			/// both piece types must be equal and not none. Example: type A with type A matches,
			/// but A with none does not.
			/// </summary>
			public bool DoPiecesMatch(int nIndex0, int nIndex1, bool bAllowMovingPieces)
			{
				CSimpleSpot ss0 = m_pSpots[nIndex0];
				CSimpleSpot ss1 = m_pSpots[nIndex1];
				if (!ss0.m_bIsValid || !ss1.m_bIsValid) return false;
				if (ss0.m_bIsBlocked || ss1.m_bIsBlocked) return false;

				if (!bAllowMovingPieces)
				{
					if (ss0.m_bIsMoving || ss1.m_bIsMoving) return false;
				}

				PuzzlePiece.eMatchingTypes eMatchingType0 = ss0.m_eMatchingType;
				PuzzlePiece.eMatchingTypes eMatchingType1 = ss1.m_eMatchingType;
				if (eMatchingType0 == PuzzlePiece.eMatchingTypes.nonmatching || eMatchingType1 == PuzzlePiece.eMatchingTypes.nonmatching) return false;
				if (eMatchingType0 == PuzzlePiece.eMatchingTypes.multimatching || eMatchingType1 == PuzzlePiece.eMatchingTypes.multimatching) return true;

				PuzzlePiece.eMatchingPieceType eMatchingPieceType0 = ss0.m_eMatchingPieceType;
				PuzzlePiece.eMatchingPieceType eMatchingPieceType1 = ss1.m_eMatchingPieceType;

				if (eMatchingPieceType0 == eMatchingPieceType1 && eMatchingPieceType0 != PuzzlePiece.eMatchingPieceType.none && eMatchingPieceType1 != PuzzlePiece.eMatchingPieceType.none) return true;

				return false;
			}

			/// <summary>
			/// Two combo pieces can merge, as can any pair containing a match-all piece, provided
			/// both are valid, unblocked, stopped, moveable and not nonmatching. CanSwap checks
			/// this first, so a pair that can merge is never offered as an ordinary swap.
			/// </summary>
			public bool CanPiecesMerge(int nIndex0, int nIndex1)
			{
				CSimpleSpot ss0 = m_pSpots[nIndex0];
				CSimpleSpot ss1 = m_pSpots[nIndex1];
				if (!ss0.m_bIsValid || !ss1.m_bIsValid) return false;
				if (ss0.m_bIsBlocked || ss1.m_bIsBlocked) return false;
				if (ss0.m_bIsMoving || ss1.m_bIsMoving) return false;
				if (!ss0.m_bIsMoveable || !ss1.m_bIsMoveable) return false;

				PuzzlePiece.eMatchingTypes eMatchingType0 = ss0.m_eMatchingType;
				PuzzlePiece.eMatchingTypes eMatchingType1 = ss1.m_eMatchingType;
				if (eMatchingType0 == PuzzlePiece.eMatchingTypes.nonmatching || eMatchingType1 == PuzzlePiece.eMatchingTypes.nonmatching) return false;
				if (ss0.m_bIsComboPiece && ss1.m_bIsComboPiece) return true;
				if (ss0.m_bIsMatchAllPiece || ss1.m_bIsMatchAllPiece) return true;

				return false;
			}


			/// <summary>
			/// Returns at the first entry of CRPair.m_Sides whose neighbour forms a matching pair
			/// with cr, skipping neighbours off the board. It checks pairs only, not runs of three.
			/// </summary>
			public bool MatchesAnyNeighbor(CRPair cr, bool bAllowMovingPieces)
			{
				int nIndex0 = CalcIndex(cr);
				for (int i = 0; i < CRPair.m_Sides.Count; ++i)
				{
					CRPair crTest = cr + CRPair.m_Sides[i];
					if (!OnBoard(crTest)) continue;
					int nIndex1 = CalcIndex(crTest);
					bool bTest = DoPiecesMatch(nIndex0, nIndex1, bAllowMovingPieces);
					if (bTest) return true;
				}

				return false;
			}

			/// <summary>
			/// Swaps the spot objects themselves, so index-based checks and GetPiece see the pieces
			/// exchanged. It must be paired with EndSwapTest, which repeats the same exchange.
			/// </summary>
			public void StartSwapTest(CRPair crFrom, CRPair crTo)
			{
				m_nSwapFromIndex = CalcIndex(crFrom);
				m_nSwapToIndex = CalcIndex(crTo);

				CSimpleSpot ssTemp = m_pSpots[m_nSwapToIndex];
				m_pSpots[m_nSwapToIndex] = m_pSpots[m_nSwapFromIndex];
				m_pSpots[m_nSwapFromIndex] = ssTemp;

				m_bSwapTest = true;
			}

			/// <summary>
			/// The flag guard keeps a call with no active test from exchanging the two spots again.
			/// </summary>
			public void EndSwapTest()
			{
				if (m_bSwapTest)
				{
					CSimpleSpot ssTemp = m_pSpots[m_nSwapToIndex];
					m_pSpots[m_nSwapToIndex] = m_pSpots[m_nSwapFromIndex];
					m_pSpots[m_nSwapFromIndex] = ssTemp;
					m_bSwapTest = false;
				}
			}

			/// <summary>
			/// Passing no board spot keeps the cell's blocked and moveable flags from its previous
			/// contents, so the fill piece inherits that cell's swap rules.
			/// </summary>
			public void StartFillTest(CRPair cr, PuzzlePiece pFillPiece)
			{
				m_nFillIndex = CalcIndex(cr);
				m_pSpots[m_nFillIndex].Set(pFillPiece, null);
				m_bFillTest = true;
			}

			/// <summary>
			/// Empties the filled spot instead of restoring its earlier contents, so the cell reads
			/// as invalid afterwards.
			/// </summary>
			public void EndFillTest()
			{
				if (m_bFillTest)
				{
					m_pSpots[m_nFillIndex].Set(null, null);
					m_bFillTest = false;
				}
			}
		};

		/// <summary>
		/// One candidate move: a swap together with its resulting match blocks, a merge of two
		/// adjacent pieces, or a tap on one piece. Merges and taps carry no blocks, and most
		/// scoring getters then return zero.
		/// </summary>
		public class CPotentialMatch
		{
			public CPotentialMatch(CRPair crFrom, CRPair crTo, List<CMatchBlock> pBlocks)
			{
				m_crFrom = crFrom;
				m_crTo = crTo;
				m_pBlocks = pBlocks;
				m_bMerge = false;
				m_bTap = false;
			}

			/// <summary>
			/// Shares the source's block list rather than copying it, and resets the merge and tap
			/// flags to false instead of copying them.
			/// </summary>
			public CPotentialMatch(CPotentialMatch pMatch)
			{
				m_crFrom = pMatch.m_crFrom;
				m_crTo = pMatch.m_crTo;
				m_pBlocks = pMatch.m_pBlocks;
				m_bMerge = false;
				m_bTap = false;
			}

			/// <summary>
			/// Counts block cells on a cake spot that is not yet decorated; a tap counts only its
			/// single target cell. Because ToList lists the crossing cell of a T or L once per
			/// span, that cell can be counted twice.
			/// </summary>
			public int GetNumOnCake(Puzzle oPuzzle)
			{
				int nNumOnCake = 0;
				if (m_pBlocks != null)
				{
					foreach (CMatchBlock pBlock in m_pBlocks)
					{
						foreach (BoardSpot bs in pBlock.ToList(oPuzzle))
						{
							if (bs.isOnCake && !bs.GetCake().IsSpotDecorated(bs.coordinates))
							{
								++nNumOnCake;
							}
						}
					}
				}
				else if (m_bTap)
				{
					BoardSpot bs = oPuzzle.GetBoardSpot(m_crTo);
					if (bs.isOnCake && !bs.GetCake().IsSpotDecorated(bs.coordinates))
					{
						nNumOnCake = 1;
					}
				}
				return nNumOnCake;
			}

			/// <summary>
			/// Counts block cells that have jelly; merges and taps return 0.
			/// </summary>
			public int GetNumCovered(Puzzle oPuzzle)
			{
				int nNumCovered = 0;
				if (m_pBlocks != null)
				{
					foreach (CMatchBlock pBlock in m_pBlocks)
					{
						foreach (BoardSpot bs in pBlock.ToList(oPuzzle))
						{
							if (bs.hasJelly)
							{
								++nNumCovered;
							}
						}
					}
				}
				return nNumCovered;
			}

			/// <summary>
			/// Counts block cells whose spot has no path, so zero means every listed cell has one.
			/// </summary>
			public int GetAnyNeedsPath(Puzzle oPuzzle)
			{
				int result = 0;

				if (m_pBlocks != null)
				{
					foreach (var matchBlock in m_pBlocks)
					{
						foreach (var bs in matchBlock.ToList(oPuzzle))
						{
							if (!bs.hasPath)
							{
								++result;
							}
						}
					}
				}

				return result;
			}

			/// <summary>
			/// A cell next to both a non-steel blocker and a destroy-on-adjacent spot still adds
			/// only one.
			/// </summary>
			public int GetNumAdjacentDestroys(Puzzle oPuzzle)
			{
				int nNumAdjacentDestroys = 0;
				if (m_pBlocks != null)
				{
					foreach (CMatchBlock pBlock in m_pBlocks)
					{
						foreach (BoardSpot bs in pBlock.ToList(oPuzzle))
						{
							if (bs.IsAdjacentToNonSteelBlocker() || bs.IsAdjacentToDestroyOnAdjacent())
							{
								++nNumAdjacentDestroys;
							}
						}
					}
				}
				return nNumAdjacentDestroys;
			}

			/// <summary>
			/// Sums, over the block cells, the dropper hit counts reported by the puzzle's AI
			/// targeting.
			/// </summary>
			public int GetDropperScore(Puzzle oPuzzle)
			{
				int nDropperScore = 0;
				if (m_pBlocks != null)
				{
					foreach (CMatchBlock pBlock in m_pBlocks)
					{
						foreach (BoardSpot bs in pBlock.ToList(oPuzzle))
						{
							nDropperScore += oPuzzle.aiTargeting.GetDropperNodeValidHitCount(bs.coordinates);
						}
					}
				}
				return nDropperScore;
			}

			/// <summary>
			/// Returns the number of unfrosted block cells, but only when at least one block cell
			/// is frosted; otherwise it returns 0. Example: three cells with one frosted give 2,
			/// while three unfrosted cells give 0.
			/// </summary>
			public int GetFrostingSpreadCount(Puzzle oPuzzle)
			{
				if (m_pBlocks != null)
				{
					bool hasFrosting = false;
					int nNonFrostedCount = 0;
					foreach (CMatchBlock pBlock in m_pBlocks)
					{
						foreach (BoardSpot bs in pBlock.ToList(oPuzzle))
						{
							if (bs.frosted)
							{
								hasFrosting = true;
							}
							else
							{
								++nNonFrostedCount;
							}
						}
					}

					if (hasFrosting)
					{
						return nNonFrostedCount;
					}
				}

				return 0;
			}

			/// <summary>
			/// For a swap these are the two exchanged cells and for a merge the two merging cells;
			/// a tap stores its one cell in both.
			/// </summary>
			public CRPair m_crFrom;
			public CRPair m_crTo;
			public bool m_bMerge;
			public bool m_bTap;
			/// <summary>
			/// Null for merges and taps; for swaps it holds the filtered blocks, and
			/// BuildPotentialMatchForBoardSpotSwap never returns a swap whose list is empty.
			/// </summary>
			public List<CMatchBlock> m_pBlocks;
		}

		/// <summary>
		/// A straight run of cells from m_oStart to m_oEnd inclusive, along one row or one column.
		/// </summary>
		public class CSpan
		{
			public CSpan()
			{
				m_eMatchType = EMatchType.None;
			}

			/// <summary>
			/// A null source leaves every field at its default value.
			/// </summary>
			public CSpan(CSpan pFrom)
			{
				if (pFrom != null)
				{
					m_nID = pFrom.m_nID;
					m_oStart = pFrom.m_oStart;
					m_oEnd = pFrom.m_oEnd;
					m_nLength = pFrom.m_nLength;
					m_eMatchType = pFrom.m_eMatchType;
					m_ePieceType = pFrom.m_ePieceType;
				}
			}

			/// <summary>
			/// The length counts both ends: columns 2 through 4 give 4 - 2 + 1 = 3.
			/// </summary>
			public void BuildRowSpan(int nRow, int nStartCol, int nEndCol, EMatchType eMatchType)
			{
				m_oStart.row = nRow;
				m_oStart.col = nStartCol;

				m_oEnd.row = nRow;
				m_oEnd.col = nEndCol;

				m_eMatchType = eMatchType;

				m_nLength = (nEndCol - nStartCol + 1);
			}

			public void BuildColSpan(int nCol, int nStartRow, int nEndRow, EMatchType eMatchType)
			{
				m_oStart.row = nStartRow;
				m_oStart.col = nCol;

				m_oEnd.row = nEndRow;
				m_oEnd.col = nCol;

				m_eMatchType = eMatchType;

				m_nLength = (nEndRow - nStartRow + 1);
			}

			public int m_nID;
			public CRPair m_oStart;
			public CRPair m_oEnd;
			public int m_nLength;
			public EMatchType m_eMatchType;
			public PuzzlePiece.eMatchingPieceType m_ePieceType;
		};

		/// <summary>
		/// One match shape made of one span for straight runs or two spans for T, L and square
		/// shapes, plus extra cells listed by global board index. m_nCount is the sum of the span
		/// lengths.
		/// </summary>
		public class CMatchBlock
		{
			public EMatchType m_eMatchType;
			public PuzzlePiece.eMatchingPieceType m_ePieceType;
			public CSpan m_pSpan0;
			public CSpan m_pSpan1;
			public int m_nCount;

			public List<int> m_ExtraSpotsByIndex = new List<int>();

			public CMatchBlock()
			{
			}

			/// <summary>
			/// Stores copies of the given spans; a null span is skipped and adds nothing to the
			/// count.
			/// </summary>
			public void SetSpans(CSpan pSpan0, CSpan pSpan1)
			{
				m_nCount = 0;
				if (pSpan0 != null)
				{
					m_pSpan0 = new CSpan(pSpan0);
					m_nCount += pSpan0.m_nLength;
				}
				if (pSpan1 != null)
				{
					m_pSpan1 = new CSpan(pSpan1);
					m_nCount += pSpan1.m_nLength;
				}
			}

			/// <summary>
			/// The set keeps the crossing cell of a T or L only once, unlike ToList.
			/// </summary>
			public HashSet<BoardSpot> ToHashSet(Puzzle puzzle)
			{
				var spots = new HashSet<BoardSpot>();
				CBoardAnalyzer.AddBoardSpotsFromSpan(puzzle, spots, m_pSpan0);
				CBoardAnalyzer.AddBoardSpotsFromSpan(puzzle, spots, m_pSpan1);

				foreach (int globalIndex in m_ExtraSpotsByIndex)
				{
					spots.Add(Puzzle.get.GetBoardSpotFast(globalIndex));
				}

				return spots;
			}

			/// <summary>
			/// Keeps duplicates: a T built from a three-cell row arm and a three-cell column arm
			/// yields 6 entries for 5 distinct cells.
			/// </summary>
			public List<BoardSpot> ToList(Puzzle puzzle)
			{
				var spots = new List<BoardSpot>();
				CBoardAnalyzer.AddBoardSpotsFromSpan(puzzle, spots, m_pSpan0);
				CBoardAnalyzer.AddBoardSpotsFromSpan(puzzle, spots, m_pSpan1);

				foreach (int globalIndex in m_ExtraSpotsByIndex)
				{
					spots.Add(Puzzle.get.GetBoardSpotFast(globalIndex));
				}

				return spots;
			}
		};

		/// <summary>
		/// The block builders and CalcHasMatches loop over the puzzle's own rows and cols while
		/// indexing buffers sized here, so the puzzle may not be larger than these counts.
		/// </summary>
		public CBoardAnalyzer(int nRows, int nColumns, Puzzle pPuzzle)
		{
			++ms_nInstanceCount;

			m_nColumns = nColumns;
			m_nRows = nRows;
			m_pPuzzle = pPuzzle;
			InitMatchData();
		}

		~CBoardAnalyzer()
		{
			--ms_nInstanceCount;
		}

		/// <summary>
		/// Returns a fresh snapshot of the analyzer's puzzle without building spans, so
		/// BuildInitialBoard or a full rebuild must run before the incremental swap and fill
		/// queries.
		/// </summary>
		public CSimpleBoard CreateSimpleBoard()
		{
			CSimpleBoard pBoard = new CSimpleBoard();
			pBoard.Build(m_pPuzzle);
			return pBoard;
		}

		/// <summary>
		/// Gives every row a line sized by its column count and every column a line sized by its
		/// row count; the used-spot flags cover every cell for FilterMatchBlocks.
		/// </summary>
		public void InitMatchData()
		{
			m_pRowSpanLines = new SpanLine[m_nRows];
			for (int i = 0; i < m_nRows; ++i)
			{
				m_pRowSpanLines[i] = new SpanLine(m_nColumns);
			}

			m_pColSpanLines = new SpanLine[m_nColumns];
			for (int i = 0; i < m_nColumns; ++i)
			{
				m_pColSpanLines[i] = new SpanLine(m_nRows);
			}

			m_nCurrSpanPoolIndex = 0;
			m_pSpanPool = new List<CSpan>(INITIAL_SPAN_POOL_CAPACITY);
			for (int i = 0; i < INITIAL_SPAN_POOL_CAPACITY; ++i)
			{
				CSpan pSpan = new CSpan();
				m_pSpanPool.Add(pSpan);
			}

			m_nNumSpots = (m_nRows * m_nColumns);
			m_spotUsed = new bool[m_nNumSpots];
		}

		/// <summary>
		/// Restarts incremental collection at the first active cell, with an empty list for
		/// BuildPotentialMatches to append to.
		/// </summary>
		public void ClearPotentialMatches()
		{
			m_bPotentialMatchesReady = false;
			m_pPotentialMatches.Clear();
			m_nCurrPotentialMatchIndex = 0;
		}

		public bool ArePotentialMatchesReady()
		{
			return m_bPotentialMatchesReady;
		}

		/// <summary>
		/// Returns the live list, not a copy, and returns null until collection finishes.
		/// </summary>
		public List<CPotentialMatch> GetPotentialMatches()
		{
			if (!m_bPotentialMatchesReady)
			{
				return null;
			}
			return m_pPotentialMatches;
		}

		public int potentialMatchCount{ get { return (!m_bPotentialMatchesReady) ? 0 : m_pPotentialMatches.Count; } }

		/// <summary>
		/// Scans up to nNum active cells per call, trying a swap with the cell below and with the
		/// cell to the right, and resumes where the previous call stopped. Finalization happens on
		/// the first iteration that finds the cursor past the last cell. With 8 active cells and
		/// nNum 4, calls process cells 0-3, then 4-7, and only the third call appends merges and
		/// taps, sorts the list and sets the ready flag.
		/// </summary>
		public void BuildPotentialMatches(int nNum, CSimpleBoard pBoard, bool bAllowMovingPieces = false)
		{
			// Rebuilds every span with moving pieces allowed, so each swap test below only has to
			// rebuild the lines it changes.
			BuildSpans(pBoard, true);

			CRBlock crbActive = m_pPuzzle.puzzleView.crbActive;
			int nActiveSpots = crbActive.cellCount;

			for (int i = 0; i < nNum; ++i)
			{
				if (m_nCurrPotentialMatchIndex >= nActiveSpots)
				{
					if (pBoard != null)
					{
						// Merges and taps need the snapshot; without one, only swaps are
						// collected.
						CalcPotentialMerges(pBoard, m_pPotentialMatches);
					}
					if (pBoard != null)
					{
						CalcPotentialTaps(pBoard, m_pPotentialMatches);
					}
					m_bPotentialMatchesReady = true;
					// Order: entries without blocks, which are merges and taps, come first. Swaps
					// follow, sorted by the first block's match type with the higher EMatchType
					// value first, and then by more blocks first.
					m_pPotentialMatches.Sort((a, b) =>
						{
							bool aNull = a.m_pBlocks == null;
							bool bNull = b.m_pBlocks == null;

							if (aNull || bNull)
							{
								if (!aNull || !bNull)
								{
									return !aNull ? 1 : -1;
								}
								return 0;
							}

							bool aTap = a.m_bTap;
							bool bTap = b.m_bTap;

							if (aTap || bTap)
							{
								if (!aTap || !bTap)
								{
									return !aTap ? -1 : 1;
								}
								return 0;
							}

							EMatchType aType = a.m_pBlocks[0].m_eMatchType;
							EMatchType bType = b.m_pBlocks[0].m_eMatchType;
							if (aType == bType)
							{
								int aCount = a.m_pBlocks.Count;
								int bCount = b.m_pBlocks.Count;
								if (aCount == bCount)
								{
									return 0;
								}
								return (aCount <= bCount) ? 1 : -1;
							}
							return ((int)aType <= (int)bType) ? 1 : -1;
						}
					);

					break;
				}

				// The cursor counts cells of the active block by position, not board indices.
				BoardSpot pBoardSpot = m_pPuzzle.GetBoardSpot(crbActive[m_nCurrPotentialMatchIndex]);
				CPotentialMatch pPotentialMatch0 = BuildPotentialMatchForBoardSpotSwap(pBoardSpot, CRPair.eRelatives.bottom, pBoard, bAllowMovingPieces);
				if (pPotentialMatch0 != null)
				{
					m_pPotentialMatches.Add(pPotentialMatch0);
				}

				CPotentialMatch pPotentialMatch1 = BuildPotentialMatchForBoardSpotSwap(pBoardSpot, CRPair.eRelatives.right, pBoard, bAllowMovingPieces);
				if (pPotentialMatch1 != null)
				{
					m_pPotentialMatches.Add(pPotentialMatch1);
				}

				++m_nCurrPotentialMatchIndex;
			}
		}

		/// <summary>
		/// Requires spans already built for the snapshot's current state, because each swap test
		/// rebuilds only the rows and columns it touches while CalcHasMatches reads every line.
		/// Returns at the first cell whose swap to the right or downward produces any match, and
		/// CanSwap rejects pairs that fall off a given snapshot.
		/// </summary>
		public bool CalcHasPotentialMatches(CSimpleBoard pBoard, bool bAllowMovingPieces = false)
		{
			CRPair cr = new CRPair(0, 0);
			int nRows = m_pPuzzle.rows;
			int nCols = m_pPuzzle.cols;
			CRPair crRight = CRPair.GetRelative(CRPair.eRelatives.right);
			CRPair crBottom = CRPair.GetRelative(CRPair.eRelatives.bottom);
			for (cr.row = 0; cr.row < nRows; ++cr.row)
			{
				for (cr.col = 0; cr.col < nCols; ++cr.col)
				{
					bool bTest0 = CalcHasMatchesAfterSwap(cr, cr + crRight, pBoard);
					if (bTest0) return true;

					bool bTest1 = CalcHasMatchesAfterSwap(cr, cr + crBottom, pBoard);
					if (bTest1) return true;
				}
			}

			return false;
		}

		/// <summary>
		/// Counts swaps that produce a match; trying only right and downward counts each adjacent
		/// pair once.
		/// </summary>
		public int CountPotentialSwaps(CSimpleBoard pBoard, bool bAllowMovingPieces = false)
		{
			CRPair cr = new CRPair(0, 0);
			int nRows = m_pPuzzle.rows;
			int nCols = m_pPuzzle.cols;
			CRPair crRight = CRPair.GetRelative(CRPair.eRelatives.right);
			CRPair crBottom = CRPair.GetRelative(CRPair.eRelatives.bottom);

			int count = 0;
			for (cr.row = 0; cr.row < nRows; ++cr.row)
			{
				for (cr.col = 0; cr.col < nCols; ++cr.col)
				{
					bool bTest0 = CalcHasMatchesAfterSwap(cr, cr + crRight, pBoard);
					if (bTest0)
					{
						++count;
					}

					bool bTest1 = CalcHasMatchesAfterSwap(cr, cr + crBottom, pBoard);
					if (bTest1)
					{
						++count;
					}
				}
			}

			return count;
		}

		/// <summary>
		/// Runs the full swap search inside a fill test: the filled cell's lines are rebuilt and
		/// every swap is tried. Then the fill is ended and those lines are rebuilt with the cell
		/// empty.
		/// </summary>
		public bool CalcHasPotentialMatchesAfterFill(CRPair cr, PuzzlePiece pFillPiece, CSimpleBoard pBoard, bool bAllowMovingPieces)
		{
			StartFillTest(cr, pFillPiece, pBoard);
			UpdateSpansForPiece(cr, pBoard, bAllowMovingPieces);
			bool bResult = CalcHasPotentialMatches(pBoard, bAllowMovingPieces);
			EndFillTest(pBoard);
			UpdateSpansForPiece(cr, pBoard, bAllowMovingPieces);
			return bResult;
		}

		/// <summary>
		/// Checks pairs only: true when the fill piece matches any neighbour, even if no run of
		/// three forms.
		/// </summary>
		public bool CalcFillMatchesNeighbor(CRPair cr, PuzzlePiece pFillPiece, CSimpleBoard pBoard, bool bAllowMovingPieces)
		{
			StartFillTest(cr, pFillPiece, pBoard);
			bool bResult = pBoard.MatchesAnyNeighbor(cr, bAllowMovingPieces);
			EndFillTest(pBoard);
			return bResult;
		}

		/// <summary>
		/// Does not call CanSwap and does not touch the spans; it only checks neighbour pairs
		/// around both swapped cells.
		/// </summary>
		public bool CalcMatchesNeighborAfterSwap(CRPair cr, CRPair crTest, CSimpleBoard pBoard, bool bAllowMovingPieces)
		{
			StartSwapTest(cr, crTest, pBoard);
			bool bResult = false;
			bResult |= pBoard.MatchesAnyNeighbor(cr, bAllowMovingPieces);
			bResult |= pBoard.MatchesAnyNeighbor(crTest, bAllowMovingPieces);
			EndSwapTest(pBoard);
			return bResult;
		}

		/// <summary>
		/// Answers from the span lines alone, so they must describe the board being tested. A row
		/// or column run of three or more is a match. With four-matches enabled, two same-type runs
		/// in adjacent rows that overlap by at least two columns also count. Example: columns 2-3
		/// above columns 2-4 give 3 - 2 = 1 and 4 - 2 = 2, both at least 1, so the result is true;
		/// columns 2-3 above 3-4 give 3 - 3 = 0, so no square forms.
		/// </summary>
		public bool CalcHasMatches(CSimpleBoard pBoard)
		{
			bool bDisableMatchFour = m_pPuzzle.puzzleLevelData.puzzleLevel.m_DisableMatchFour;

			int nRows = m_pPuzzle.rows;
			int nCols = m_pPuzzle.cols;
			for (int nRow = 0; nRow < nRows; ++nRow)
			{
				int i = 0;
				int nRowBelow = nRow + 1;
				// Each line is a sequence of start, end and type triples, ended by a start of -1.
				sbyte nStartCol = m_pRowSpanLines[nRow].m_spans[i]; // Initial
				while (nStartCol >= 0)
				{
					sbyte nEndCol = m_pRowSpanLines[nRow].m_spans[i + 1];
					sbyte nType = m_pRowSpanLines[nRow].m_spans[i + 2];
					int nLength = nEndCol - nStartCol + 1;

					if (nLength >= 3)
					{
						return true;
					}

					if (!bDisableMatchFour && nRowBelow < nRows)
					{
						int j = 0;
						sbyte nBelowStartCol = m_pRowSpanLines[nRowBelow].m_spans[j]; // Initial
						while (nBelowStartCol >= 0)
						{
							sbyte nBelowEndCol = m_pRowSpanLines[nRowBelow].m_spans[j + 1];
							sbyte nBelowType = m_pRowSpanLines[nRowBelow].m_spans[j + 2];

							if (nType == nBelowType)
							{
								if (nEndCol - nBelowStartCol >= 1 && nBelowEndCol - nStartCol >= 1)
								{
									return true;
								}
							}

							j += SPAN_LINE_STRIDE;
							nBelowStartCol = m_pRowSpanLines[nRowBelow].m_spans[j];
						}
					}

					i += SPAN_LINE_STRIDE;
					nStartCol = m_pRowSpanLines[nRow].m_spans[i];
				}
			}

			// Squares were already found through row pairs, so columns need only the length test.
			for (int nCol = 0; nCol < nCols; ++nCol)
			{
				int i = 0;
				sbyte nStartRow = m_pColSpanLines[nCol].m_spans[i]; // Initial
				while (nStartRow >= 0)
				{
					sbyte nEndRow = m_pColSpanLines[nCol].m_spans[i + 1];
					int nLength = nEndRow - nStartRow + 1;

					if (nLength >= 3)
					{
						return true;
					}

					i += SPAN_LINE_STRIDE;
					nStartRow = m_pColSpanLines[nCol].m_spans[i];
				}
			}

			return false;
		}

		// Only checks if the given coord has matches. Use to limit new matches when matches are possible from limited changes.
		public bool CalcHasMatchAtCoord(CSimpleBoard pBoard, CRPair crPair)
		{
			int nRow = crPair.row;
			int nCol = crPair.col;
			bool bDisableMatchFour = m_pPuzzle.puzzleLevelData.puzzleLevel.m_DisableMatchFour;

			int i = 0;
			int nRowBelow = nRow + 1;
			sbyte nStartCol = m_pRowSpanLines[nRow].m_spans[i]; // Initial
			while (nStartCol >= 0)
			{
				sbyte nEndCol = m_pRowSpanLines[nRow].m_spans[i + 1];
				int nLength = nEndCol - nStartCol + 1;

				// The run must also contain the coordinate's column.
				if (nLength >= 3 && nStartCol <= nCol && nEndCol >= nCol)
				{
					return true;
				}

				i += SPAN_LINE_STRIDE;
				nStartCol = m_pRowSpanLines[nRow].m_spans[i];
			}

			i = 0;
			sbyte nStartRow = m_pColSpanLines[nCol].m_spans[i]; // Initial
			while (nStartRow >= 0)
			{
				sbyte nEndRow = m_pColSpanLines[nCol].m_spans[i + 1];
				int nLength = nEndRow - nStartRow + 1;

				if (nLength >= 3 && nStartRow <= nRow && nEndRow >= nRow)
				{
					return true;
				}

				i += SPAN_LINE_STRIDE;
				nStartRow = m_pColSpanLines[nCol].m_spans[i];
			}

			// Only row pairs that include nRow are tested. For row 3 the loop takes n = 2 and 3,
			// which gives pairs (2,3) and (3,4); for row 0 it gives only (0,1). Both runs must
			// cover nCol, so a square elsewhere on those rows is ignored.
			if (!bDisableMatchFour)
			{
				int nRows = m_pPuzzle.rows;
				int iStart = Mathf.Max(0, nRow - 1);
				int iEnd = Mathf.Min(nRows - 1, nRow + 1);
				for (int n = iStart; n < iEnd; ++n)
				{
					i = 0;
					nRowBelow = n + 1;
					nStartCol = m_pRowSpanLines[n].m_spans[i]; // Initial
					while (nStartCol >= 0)
					{
						sbyte nEndCol = m_pRowSpanLines[n].m_spans[i + 1];
						sbyte nType = m_pRowSpanLines[n].m_spans[i + 2];

						if (nRowBelow < nRows)
						{
							int j = 0;
							sbyte nBelowStartCol = m_pRowSpanLines[nRowBelow].m_spans[j]; // Initial
							while (nBelowStartCol >= 0)
							{
								sbyte nBelowEndCol = m_pRowSpanLines[nRowBelow].m_spans[j + 1];
								sbyte nBelowType = m_pRowSpanLines[nRowBelow].m_spans[j + 2];

								if (nType == nBelowType)
								{
									if (nEndCol - nBelowStartCol >= 1 && nBelowEndCol - nStartCol >= 1 && nStartCol <= nCol && nEndCol >= nCol && nBelowStartCol <= nCol && nBelowEndCol >= nCol)
									{
										return true;
									}
								}

								j += SPAN_LINE_STRIDE;
								nBelowStartCol = m_pRowSpanLines[nRowBelow].m_spans[j];
							}
						}

						i += SPAN_LINE_STRIDE;
						nStartCol = m_pRowSpanLines[n].m_spans[i];
					}
				}
			}

			return false;
		}

		/// <summary>
		/// Allows moving pieces and checks only the filled coordinate; the fill is then ended and
		/// its lines are rebuilt with the cell empty.
		/// </summary>
		public bool CalcHasMatchesAfterFill(CRPair cr, PuzzlePiece pFillPiece, CSimpleBoard pBoard)
		{
			StartFillTest(cr, pFillPiece, pBoard);
			UpdateSpansForPiece(cr, pBoard, true);
			bool bResult = CalcHasMatchAtCoord(pBoard, cr);
			EndFillTest(pBoard);
			UpdateSpansForPiece(cr, pBoard, true);
			return bResult;
		}

		/// <summary>
		/// Checks only the two swapped coordinates, so matches elsewhere on the board do not count.
		/// </summary>
		public bool CalcHasMatchesAtCoordsAfterSwap(CRPair cr, CRPair crTest, CSimpleBoard pBoard)
		{
			StartSwapTest(cr, crTest, pBoard);
			UpdateSpansForPieces(cr, crTest, pBoard, true);

			bool bResult = CalcHasMatchAtCoord(pBoard, cr);
			bResult |= CalcHasMatchAtCoord(pBoard, crTest);

			EndSwapTest(pBoard);
			UpdateSpansForPieces(cr, crTest, pBoard, true);

			return bResult;
		}

		/// <summary>
		/// Rejects a disallowed swap before changing anything, then tests the whole board. The
		/// lines are rebuilt after EndSwapTest so the spans match the restored snapshot.
		/// </summary>
		public bool CalcHasMatchesAfterSwap(CRPair cr, CRPair crTest, CSimpleBoard pBoard)
		{
			if (!CanSwap(cr, crTest, pBoard, true))
			{
				return false;
			}

			StartSwapTest(cr, crTest, pBoard);
			UpdateSpansForPieces(cr, crTest, pBoard, true);
			bool bResult = CalcHasMatches(pBoard);
			EndSwapTest(pBoard);
			UpdateSpansForPieces(cr, crTest, pBoard, true);

			return bResult;
		}

		/// <summary>
		/// With a snapshot, both cells must be on the board, must not form a merge pair, and must
		/// pass the swap rule; movement is ignored when bAllowMovingPieces is set. Without a
		/// snapshot, only the live spots' existence and swappable flags are checked.
		/// </summary>
		private bool CanSwap(CRPair cr, CRPair crTest, CSimpleBoard pBoard = null, bool bAllowMovingPieces = false)
		{
			if (pBoard != null)
			{
				if (!pBoard.OnBoard(cr) || !pBoard.OnBoard(crTest)) return false;
				int nIndex0 = pBoard.CalcIndex(cr);
				int nIndex1 = pBoard.CalcIndex(crTest);
				if (pBoard.CanPiecesMerge(nIndex0, nIndex1)) return false;
				if (bAllowMovingPieces)
				{
					return pBoard.CanPiecesSwapWhenStopped(nIndex0, nIndex1);
				}
				else
				{
					return pBoard.CanPiecesSwap(nIndex0, nIndex1);
				}
			}

			BoardSpot bs = m_pPuzzle.GetBoardSpot(cr);
			BoardSpot bsTest = m_pPuzzle.GetBoardSpot(crTest);
			if (bs == null || bsTest == null || !bs.swappable || !bsTest.swappable) return false;
			return true;
		}

		/// <summary>
		/// Swaps in the snapshot, rebuilds the touched lines and collects filtered blocks. It then
		/// undoes the swap and rebuilds again, so the next cell starts from consistent spans.
		/// Returns null when the swap is not allowed or yields no block.
		/// </summary>
		private CPotentialMatch BuildPotentialMatchForBoardSpotSwap(BoardSpot bs, CRPair.eRelatives eDir, CSimpleBoard pBoard, bool bAllowMovingPieces)
		{
			CRPair crFrom = bs.coordinates;
			CRPair crTo = bs.coordinates + CRPair.GetRelative(eDir);
			if (!CanSwap(crFrom, crTo, pBoard, bAllowMovingPieces))
			{
				return null;
			}

			StartSwapTest(crFrom, crTo, pBoard);
			UpdateSpansForPieces(crFrom, crTo, pBoard, bAllowMovingPieces);

			List<CMatchBlock> pMatchBlocks = new List<CMatchBlock>();
			CPotentialMatch pPotentialMatch = new CPotentialMatch(crFrom, crTo, pMatchBlocks);

			// Blocks are rebuilt from every line, and the filtered result lands in the list the
			// candidate already references.
			UpdateMatches(pMatchBlocks);

			EndSwapTest(pBoard);
			UpdateSpansForPieces(crFrom, crTo, pBoard, bAllowMovingPieces);

			if (pMatchBlocks == null || pMatchBlocks.Count <= 0)
			{
				return null;
			}

			return pPotentialMatch;
		}

		/// <summary>
		/// A horizontal swap shares its row and a vertical swap shares its column, so three lines
		/// are rebuilt in either case.
		/// </summary>
		private void UpdateSpansForPieces(CRPair cr, CRPair crTest, CSimpleBoard pBoard, bool bAllowMovingPieces)
		{
			BuildSpansForRow(pBoard, cr.row, bAllowMovingPieces);
			BuildSpansForCol(pBoard, cr.col, bAllowMovingPieces);

			if (cr.row != crTest.row)
			{
				BuildSpansForRow(pBoard, crTest.row, bAllowMovingPieces);
			}

			if (cr.col != crTest.col)
			{
				BuildSpansForCol(pBoard, crTest.col, bAllowMovingPieces);
			}
		}

		private void UpdateSpansForPiece(CRPair cr, CSimpleBoard pBoard, bool bAllowMovingPieces)
		{
			BuildSpansForRow(pBoard, cr.row, bAllowMovingPieces);
			BuildSpansForCol(pBoard, cr.col, bAllowMovingPieces);
		}

		public void UpdateSpans(CRPair cr, CSimpleBoard pBoard)
		{
			UpdateSpansForPiece(cr, pBoard, true);
		}

		/// <summary>
		/// Runs a full span rebuild and block search on the swapped state, then undoes the swap.
		/// </summary>
		public void BuildPotentialMatchBlocks(List<CMatchBlock> pMatchBlocks, CRPair cr, CRPair crTest, CSimpleBoard pBoard = null)
		{
			if (!CanSwap(cr, crTest, pBoard))
			{
				return;
			}

			StartSwapTest(cr, crTest, pBoard);
			CalcMatches(pMatchBlocks, pBoard);
			EndSwapTest(pBoard);
		}

		/// <summary>
		/// Fill test with moving pieces allowed and a full span rebuild.
		/// </summary>
		public void BuildFillMatches(List<CMatchBlock> pMatchBlocks, CRPair cr, PuzzlePiece pFillPiece, CSimpleBoard pBoard = null)
		{
			StartFillTest(cr, pFillPiece, pBoard);
			CalcMatches(pMatchBlocks, pBoard, true);
			EndFillTest(pBoard);
		}

		/// <summary>
		/// Incremental form of BuildFillMatches: only the filled cell's row and column are rebuilt,
		/// so the other lines must already be current.
		/// </summary>
		public void UpdateFillMatches(List<CMatchBlock> pMatchBlocks, CRPair cr, PuzzlePiece pFillPiece, CSimpleBoard pBoard, bool bAllowMovingPieces)
		{
			StartFillTest(cr, pFillPiece, pBoard);
			UpdateSpansForPiece(cr, pBoard, bAllowMovingPieces);
			UpdateMatches(pMatchBlocks);
			EndFillTest(pBoard);
			UpdateSpansForPiece(cr, pBoard, bAllowMovingPieces);
		}

		/// <summary>
		/// Tries the fill piece in each of the four cells around cr, in the order bottom, right,
		/// left, top, passing the same output list each time.
		/// </summary>
		public void BuildPotentialFillMatches(List<CMatchBlock> pMatchBlocks, CRPair cr, PuzzlePiece pFillPiece, CSimpleBoard pBoard = null)
		{
			// Bottom
			BuildFillMatches(pMatchBlocks, cr + CRPair.GetRelative(CRPair.eRelatives.bottom), pFillPiece, pBoard);

			// Right
			BuildFillMatches(pMatchBlocks, cr + CRPair.GetRelative(CRPair.eRelatives.right), pFillPiece, pBoard);

			// Left
			BuildFillMatches(pMatchBlocks, cr + CRPair.GetRelative(CRPair.eRelatives.left), pFillPiece, pBoard);

			// Top
			BuildFillMatches(pMatchBlocks, cr + CRPair.GetRelative(CRPair.eRelatives.top), pFillPiece, pBoard);
		}

		/// <summary>
		/// Full rebuild of every row and column span, followed by block building and filtering.
		/// </summary>
		public void CalcMatches(List<CMatchBlock> pMatchBlocks, CSimpleBoard pBoard = null, bool bAllowMovingPieces = false)
		{
			BuildSpans(pBoard, bAllowMovingPieces);
			UpdateMatches(pMatchBlocks, pBoard);
		}

		/// <summary>
		/// Builds every span, so the later incremental queries that rebuild only the lines they
		/// touch start from a complete picture.
		/// </summary>
		public void BuildInitialBoard(CSimpleBoard pBoard, bool bAllowMovingPieces)
		{
			BuildSpans(pBoard, bAllowMovingPieces);
		}

		/// <summary>
		/// Reads only the current span lines; the snapshot argument is passed on to
		/// BuildMatchBlocks.
		/// </summary>
		public void UpdateMatches(List<CMatchBlock> pMatchBlocks, CSimpleBoard pBoard = null)
		{
			BuildMatchBlocks(pBoard);
			FilterMatchBlocks(pMatchBlocks);
		}

		/// <summary>
		/// Pairs each cell with the one below and the one to the right, so every adjacent pair is
		/// tried once.
		/// </summary>
		public void CalcPotentialMerges(CSimpleBoard pBoard, List<CPotentialMatch> pPotentialMatches)
		{
			for(int nRow = 0; nRow < pBoard.m_nNumRows; ++nRow)
			{
				for(int nCol = 0; nCol < pBoard.m_nNumColumns; ++nCol)
				{
					if (nRow + 1 < pBoard.m_nNumRows)
					{
						CPotentialMatch pMerge0 = TryCreateMerge(pBoard, nCol, nRow, nCol, nRow + 1);
						if (pMerge0 != null)
						{
							pPotentialMatches.Add(pMerge0);
						}
					}

					if (nCol + 1 < pBoard.m_nNumColumns)
					{
						CPotentialMatch pMerge1 = TryCreateMerge(pBoard, nCol, nRow, nCol + 1, nRow);
						if (pMerge1 != null)
						{
							pPotentialMatches.Add(pMerge1);
						}
					}
				}
			}
		}
		
		/// <summary>
		/// Each valid, moveable tap-to-activate piece becomes a one-cell candidate with no blocks.
		/// </summary>
		public void CalcPotentialTaps(CSimpleBoard pBoard, List<CPotentialMatch> pPotentialMatches)
		{
			for(int nRow = 0; nRow < pBoard.m_nNumRows; ++nRow)
			{
				for(int nCol = 0; nCol < pBoard.m_nNumColumns; ++nCol)
				{
					int nIndex = pBoard.CalcIndex(nCol, nRow);
					CSimpleSpot ss = pBoard.m_pSpots[nIndex];
					if (ss.m_bIsValid && ss.m_bIsTapToActivate && ss.m_bIsMoveable)
					{
						CPotentialMatch pTap = new CPotentialMatch(new CRPair(nCol, nRow), new CRPair(nCol, nRow), null);
						pTap.m_bTap = true;
						pPotentialMatches.Add(pTap);
					}
				}
			}
		}

		/// <summary>
		/// Swap permission is checked against the live board spots, not the snapshot; the match
		/// search then uses the snapshot when one is given.
		/// </summary>
		public bool HasMove(CRPair oFrom, CRPair oTo, CSimpleBoard pBoard = null)
		{
			if (!CanSwap(oFrom, oTo))
			{
				return false;
			}

			StartSwapTest(oFrom, oTo, pBoard);
			List<CMatchBlock> pMatchBlocks = new List<CMatchBlock>();
			CalcMatches(pMatchBlocks, pBoard);
			EndSwapTest(pBoard);
			// True when at least one block survives filtering.
			return pMatchBlocks.Count > 0;
		}

		private CPotentialMatch TryCreateMerge(CSimpleBoard pBoard, int nColStart, int nRowStart, int nColEnd, int nRowEnd)
		{
			int nIndexA = pBoard.CalcIndex(nColStart, nRowStart);
			int nIndexB = pBoard.CalcIndex(nColEnd, nRowEnd);
			if (pBoard.CanPiecesMerge(nIndexA, nIndexB))
			{
				CPotentialMatch pMerge = new CPotentialMatch(new CRPair(nColStart, nRowStart), new CRPair(nColEnd, nRowEnd), null);
				pMerge.m_bMerge = true;
				return pMerge;
			}

			return null;
		}

		/// <summary>
		/// Visits each cell of the inclusive rectangle: for a row span the row loop runs once, and
		/// for a column span the column loop does.
		/// </summary>
		public static void AddBoardSpotsFromSpan(Puzzle puzzle, List<BoardSpot> pSpots, CSpan pSpan)
		{
			if(pSpan == null) return;

			CRPair cr;
			for (int nRow = pSpan.m_oStart.row; nRow <= pSpan.m_oEnd.row; ++nRow)
			{
				cr.row = nRow;
				for (int nCol = pSpan.m_oStart.col; nCol <= pSpan.m_oEnd.col; ++nCol)
				{
					cr.col = nCol;
					BoardSpot bs = puzzle.GetBoardSpot(cr);
					pSpots.Add(bs);
				}
			}
		}

		public static void AddBoardSpotsFromSpan(Puzzle puzzle, HashSet<BoardSpot> pSpots, CSpan pSpan)
		{
			if(pSpan == null) return;

			CRPair cr;
			for (int nRow = pSpan.m_oStart.row; nRow <= pSpan.m_oEnd.row; ++nRow)
			{
				cr.row = nRow;
				for (int nCol = pSpan.m_oStart.col; nCol <= pSpan.m_oEnd.col; ++nCol)
				{
					cr.col = nCol;
					BoardSpot bs = puzzle.GetBoardSpot(cr);
					pSpots.Add(bs);
				}
			}
		}

		/// <summary>
		/// Hands out pooled spans in order and stamps each with its pool index; only InitMatchData
		/// resets the cursor.
		/// </summary>
		private CSpan GetNewSpan()
		{
			CSpan pSpan = m_pSpanPool[m_nCurrSpanPoolIndex];
			pSpan.m_nID = m_nCurrSpanPoolIndex;
			++m_nCurrSpanPoolIndex;
			return pSpan;
		}

		/// <summary>
		/// Both pieces must convert to true before IsMatching is called; this path runs only when
		/// no snapshot is given.
		/// </summary>
		private bool IsPieceMatching(PuzzlePiece pp1, PuzzlePiece pp2)
		{
			return pp1 && pp2 && pp1.IsMatching(pp2, false, false);
		}

		/// <summary>
		/// Records the swap for the no-snapshot path of GetPiece, in addition to exchanging the
		/// snapshot's spots.
		/// </summary>
		private void StartSwapTest(CRPair crSwapFrom, CRPair crSwapTo, CSimpleBoard pBoard = null)
		{
			if (pBoard != null)
			{
				pBoard.StartSwapTest(crSwapFrom, crSwapTo);
			}

			m_crSwapFrom = crSwapFrom;
			m_crSwapTo = crSwapTo;
			m_bSwapTest = true;
		}

		private void EndSwapTest(CSimpleBoard pBoard = null)
		{
			if (pBoard != null)
			{
				pBoard.EndSwapTest();
			}

			m_bSwapTest = false;
		}

		private void StartFillTest(CRPair crFill, PuzzlePiece ppTest, CSimpleBoard pBoard = null)
		{
			if (pBoard != null)
			{
				pBoard.StartFillTest(crFill, ppTest);
			}

			m_crFillSpot = crFill;
			m_ppFillTest = ppTest;
			m_bFillTest = true;
		}

		private void EndFillTest(CSimpleBoard pBoard = null)
		{
			if (pBoard != null)
			{
				pBoard.EndFillTest();
			}

			m_bFillTest = false;
		}
		
		/// <summary>
		/// With a snapshot, the swap is already in the spot array, so the index gives the tested
		/// piece directly. Without one, the two swapped coordinates are redirected to each other
		/// and the fill coordinate yields the fill piece; other cells are read from the live
		/// puzzle.
		/// </summary>
		private PuzzlePiece GetPiece(CRPair oLoc, CSimpleBoard pBoard = null)
		{
			if (pBoard != null)
			{
				int nIndex = oLoc.row * pBoard.m_nNumColumns + oLoc.col;
				CSimpleSpot ss = pBoard.m_pSpots[nIndex];
				return ss.m_pp;
			}

			if (m_bSwapTest)
			{
				if (oLoc == m_crSwapFrom)
				{
					oLoc = m_crSwapTo;
				}
				else if (oLoc == m_crSwapTo)
				{
					oLoc = m_crSwapFrom;
				}
			}

			if (m_bFillTest && oLoc == m_crFillSpot)
			{
				return m_ppFillTest;
			}

			return m_pPuzzle.GetPieceFast(oLoc);
		}

		private void BuildSpans(CSimpleBoard pBoard, bool bAllowMovingPieces)
		{
			for(int nRow = 0; nRow < m_nRows; ++nRow)
			{
				BuildSpansForRow(pBoard, nRow, bAllowMovingPieces);
			}

			for(int nCol = 0; nCol < m_nColumns; ++nCol)
			{
				BuildSpansForCol(pBoard, nCol, bAllowMovingPieces);
			}
		}

		/// <summary>
		/// Collapses one row of the active block into runs of matching pieces and writes each run
		/// of two or more as a start, end, type triple. A run ends when the next piece does not
		/// match the run's first piece or the last column is reached. Example over columns 0-4
		/// holding A A B B B: column 2 closes (0,1,A) and opens a B run, and column 4 extends it
		/// and closes (2,4,B).
		/// </summary>
		private void BuildSpansForRow(CSimpleBoard pBoard, int nRow, bool bAllowMovingPieces)
		{
			if (nRow >= m_nRows)
			{
				return;
			}

			if (m_pRowSpanLines == null || m_pRowSpanLines[nRow] == null)
			{
				return;
			}

			// The line is cleared before the range check, so rows outside the active block hold no
			// runs.
			m_pRowSpanLines[nRow].Clear();

			CRBlock crbActive = m_pPuzzle.puzzleView.crbActive;
			if (!nRow.InRange(crbActive.min.row, crbActive.max.row))
			{
				return;
			}

			CRPair crTest = default(CRPair);
			crTest.row = nRow;

			int i = 0;
			int nStart = -1;
			int nEnd = -1;
			PuzzlePiece.eMatchingPieceType eMatchingPieceType = PuzzlePiece.eMatchingPieceType.none;
			PuzzlePiece ppStart = null;

			CRPair crStart = crTest;
			for (int nCol = crbActive.min.col; nCol <= crbActive.max.col; ++nCol)
			{
				crTest.col = nCol;
				PuzzlePiece pTest = GetPiece(crTest, pBoard);
				bool bMatch = false;
				if (pBoard != null)
				{
					int nIndexStart = pBoard.CalcIndex(crStart);
					int nIndex = pBoard.CalcIndex(crTest);
					bMatch = pBoard.DoPiecesMatch(nIndexStart, nIndex, bAllowMovingPieces);
				}
				else
				{
					bMatch = IsPieceMatching(pTest, ppStart);
				}

				// With no run open, nothing continues or ends; a non-null piece then opens a run,
				// and a run that just ended is replaced by one starting at the current cell.
				bool bSpanContinuing = (nStart >= 0) ? bMatch : false;
				bool bSpanEnd = (nStart >= 0) && (!bMatch || nCol == crbActive.max.col);
				bool bSpanStart = pTest != null && (nStart < 0 || bSpanEnd);

				if (bSpanContinuing)
				{
					nEnd = nCol;
				}

				if (bSpanEnd)
				{
					int nCurrLength = (nEnd - nStart + 1);
					// Single cells are dropped; keeping runs of two lets square detection use
					// two-cell runs.
					if (nCurrLength > 1)
					{
						m_pRowSpanLines[nRow].m_spans[i + 0] = (sbyte)nStart;
						m_pRowSpanLines[nRow].m_spans[i + 1] = (sbyte)nEnd;
						m_pRowSpanLines[nRow].m_spans[i + 2] = (sbyte)eMatchingPieceType;
						i += SPAN_LINE_STRIDE;
						// Writes the terminator after each stored triple, so the line can always
						// be read up to -1.
						m_pRowSpanLines[nRow].m_spans[i] = -1;
					}
					nStart = -1;
					nEnd = -1;
				}

				if (bSpanStart)
				{
					nStart = nCol;
					nEnd = nCol;
					eMatchingPieceType = pTest.m_MatchingPieceType;
					ppStart = pTest;
					crStart = crTest;
				}
			}
		}

		/// <summary>
		/// Same algorithm as BuildSpansForRow, walking down one column of the active block.
		/// </summary>
		private void BuildSpansForCol(CSimpleBoard pBoard, int nCol, bool bAllowMovingPieces)
		{
			if (nCol >= m_nColumns)
			{
				return;
			}

			m_pColSpanLines[nCol].Clear();

			CRBlock crbActive = m_pPuzzle.puzzleView.crbActive;
			if (!nCol.InRange(crbActive.min.col, crbActive.max.col))
			{
				return;
			}

			CRPair crTest = default(CRPair);
			crTest.col = nCol;

			int i = 0;
			int nStart = -1;
			int nEnd = -1;
			PuzzlePiece.eMatchingPieceType eMatchingPieceType = PuzzlePiece.eMatchingPieceType.none;
			PuzzlePiece ppStart = null;
			CRPair crStart = crTest;
			for (int nRow = crbActive.min.row; nRow <= crbActive.max.row; ++nRow)
			{
				crTest.row = nRow;
				PuzzlePiece pTest = GetPiece(crTest, pBoard);
				bool bMatch = false;
				if (pBoard != null)
				{
					int nIndexStart = pBoard.CalcIndex(crStart);
					int nIndex = pBoard.CalcIndex(crTest);
					bMatch = pBoard.DoPiecesMatch(nIndexStart, nIndex, bAllowMovingPieces);
				}
				else
				{
					bMatch = IsPieceMatching(pTest, ppStart);
				}

				bool bSpanContinuing = (nStart >= 0) ? bMatch : false;
				bool bSpanEnd = (nStart >= 0) && (!bMatch || nRow == crbActive.max.row);
				bool bSpanStart = pTest != null && (nStart < 0 || bSpanEnd);

				if (bSpanContinuing)
				{
					nEnd = nRow;
				}

				if (bSpanEnd)
				{
					int nCurrLength = (nEnd - nStart + 1);
					if (nCurrLength > 1)
					{
						m_pColSpanLines[nCol].m_spans[i + 0] = (sbyte)nStart;
						m_pColSpanLines[nCol].m_spans[i + 1] = (sbyte)nEnd;
						m_pColSpanLines[nCol].m_spans[i + 2] = (sbyte)eMatchingPieceType;
						i += SPAN_LINE_STRIDE;
						m_pColSpanLines[nCol].m_spans[i] = -1;
					}
					nStart = -1;
					nEnd = -1;
					
				}

				if (bSpanStart)
				{
					nStart = nRow;
					nEnd = nRow;
					eMatchingPieceType = pTest.m_MatchingPieceType;
					ppStart = pTest;
					crStart = crTest;
				}
			}
		}

		/// <summary>
		/// Collects every candidate shape, overlapping ones included: T and L crossings, straight
		/// runs in each row and each column, and, unless four-matches are disabled for the level,
		/// two-line squares. FilterMatchBlocks later chooses among them.
		/// </summary>
		private void BuildMatchBlocks(CSimpleBoard pBoard = null)
		{
			// Cleared here so blocks from earlier queries do not reach the filter.
			m_pMatchBlocks.Clear();
			
			BuildTMatchesFromSpans(m_pMatchBlocks, m_pRowSpanLines, m_pPuzzle.rows, m_pColSpanLines, m_pPuzzle.cols);
			BuildStraightMatchesFromSpans(m_pMatchBlocks, m_pRowSpanLines, m_pPuzzle.rows, EMatchType.Match_4_Row, true);
			BuildStraightMatchesFromSpans(m_pMatchBlocks, m_pColSpanLines, m_pPuzzle.cols, EMatchType.Match_4_Col, false);

			bool bDisableMatchFour = m_pPuzzle.puzzleLevelData.puzzleLevel.m_DisableMatchFour;
			if (!bDisableMatchFour)
			{
				BuildSquareMatchesFromSpans(m_pMatchBlocks, m_pRowSpanLines, m_pPuzzle.rows, true);
				BuildSquareMatchesFromSpans(m_pMatchBlocks, m_pColSpanLines, m_pPuzzle.cols, false);
			}
		}

		/// <summary>
		/// Pairs each row run of three or more with each same-type column run of three or more that
		/// crosses it, and trims both arms to three cells around the crossing. A crossing at either
		/// end of either run gives Match_L; only a crossing inside both runs gives Match_T.
		/// </summary>
		private void BuildTMatchesFromSpans(List<CMatchBlock> pMatchBlocks, SpanLine[] pRowSpanLines, int nNumRowSpanLines, SpanLine[] pColSpanLines, int nNumColSpanLines)
		{
			for (int nRow = 0; nRow < nNumRowSpanLines; ++nRow)
			{
				SpanLine pRowSpanLine = pRowSpanLines[nRow];
				int i = 0;
				sbyte nStartCol = pRowSpanLine.m_spans[i];
				while (nStartCol >= 0)
				{
					sbyte nEndCol = pRowSpanLine.m_spans[i + 1];
					sbyte nType = pRowSpanLine.m_spans[i + 2];

					int nLength = nEndCol - nStartCol + 1;
					if (nLength >= 3)
					{
						for (int nCol = 0; nCol < nNumColSpanLines; ++nCol)
						{
							SpanLine pColSpanLine = pColSpanLines[nCol];
							int j = 0;
							sbyte nStartRow = pColSpanLine.m_spans[j];
							while (nStartRow >= 0)
							{
								sbyte nEndRow = pColSpanLine.m_spans[j + 1];
								sbyte nOtherType = pColSpanLine.m_spans[j + 2];
								int nOtherLength = nEndRow - nStartRow + 1;

								if (nType == nOtherType)
								{
									if (nOtherLength >= 3)
									{
										// So where do they intersect?

										bool bIntersection = false;
										bool bSmallTMatch = false;
										if (nCol >= nStartCol && nCol <= nEndCol && nRow >= nStartRow && nRow <= nEndRow)
										{
											bIntersection = true;
										}

										if (bIntersection)
										{
											int nSpanStart0 = nStartCol;
											int nSpanEnd0 = nEndCol;
											int nSpanStart1 = nStartRow;
											int nSpanEnd1 = nEndRow;

											if (nCol == nSpanStart0)
											{
												// With a run of three or more, the division is
												// always 1, so the end lands two cells past the
												// start. A run from 1 to 5 crossed at column 1 gives
												// (5 - 1) / 4 * 2 = 2, so columns 1-3.
												nSpanEnd0 = nSpanStart0 + (nSpanEnd0 - nSpanStart0) / (nLength - 1) * 2;
												bSmallTMatch = true;
											}
											else if (nCol == nSpanEnd0)
											{
												nSpanStart0 = nSpanEnd0 + (nSpanStart0 - nSpanEnd0) / (nLength - 1) * 2;
												bSmallTMatch = true;
											}
											else
											{
												// A crossing inside the run keeps one cell on each
												// side: a crossing at column 3 gives columns 2-4.
												nSpanStart0 = nCol - 1;
												nSpanEnd0 = nCol + 1;
											}

											if (nRow == nSpanStart1)
											{
												nSpanEnd1 = nSpanStart1 + (nSpanEnd1 - nSpanStart1) / (nOtherLength - 1) * 2;
												bSmallTMatch = true;
											}
											else if (nRow == nSpanEnd1)
											{
												nSpanStart1 = nSpanEnd1 + (nSpanStart1 - nSpanEnd1) / (nOtherLength - 1) * 2;
												bSmallTMatch = true;
											}
											else
											{
												nSpanStart1 = nRow - 1;
												nSpanEnd1 = nRow + 1;
											}

											EMatchType eMatchType = EMatchType.None;
											if (nLength >= 3 && nOtherLength >= 3)
											{
												if (bSmallTMatch)
												{
													eMatchType = EMatchType.Match_L;
												}
												else
												{
													eMatchType = EMatchType.Match_T;
												}
											}

											if (eMatchType != EMatchType.None)
											{
												CMatchBlock pMatch = new CMatchBlock();
												pMatch.m_eMatchType = eMatchType;
												pMatch.m_ePieceType = (PuzzlePiece.eMatchingPieceType)nType;
												pMatch.m_pSpan0 = new CSpan();
												pMatch.m_pSpan1 = new CSpan();
												pMatch.m_pSpan0.BuildRowSpan(nRow, nSpanStart0, nSpanEnd0, pMatch.m_eMatchType);
												pMatch.m_nCount += pMatch.m_pSpan0.m_nLength;
												pMatch.m_pSpan1.BuildColSpan(nCol, nSpanStart1, nSpanEnd1, pMatch.m_eMatchType);
												pMatch.m_nCount += pMatch.m_pSpan1.m_nLength;
												pMatch.m_pSpan0.m_eMatchType = eMatchType;
												pMatch.m_pSpan1.m_eMatchType = eMatchType;
												pMatchBlocks.Add(pMatch);
											}
										}
									}
								}

								j += SPAN_LINE_STRIDE;
								nStartRow = pColSpanLine.m_spans[j];
							}
						}
					}

					i += SPAN_LINE_STRIDE;
					nStartCol = pRowSpanLine.m_spans[i];
				}
			}
		}

		/// <summary>
		/// Turns each run into a straight block: five or more cells is Match_5, four uses the row
		/// or column type passed in, three is Match_3, and two-cell runs are skipped. The block
		/// keeps the full run as its span and counts its full length.
		/// </summary>
		private void BuildStraightMatchesFromSpans(List<CMatchBlock> pMatchBlocks, SpanLine[] spanLines, int nNumSpanLines, EMatchType eMatch4Type, bool bRow)
		{
			for (int n = 0; n < nNumSpanLines; ++n)
			{
				SpanLine pSpanLine = spanLines[n];
				int i = 0;
				sbyte nStart = pSpanLine.m_spans[i];
				while (nStart >= 0)
				{
					sbyte nEnd = pSpanLine.m_spans[i + 1];
					sbyte nType = pSpanLine.m_spans[i + 2];

					int nLength = (nEnd - nStart + 1);

					int nTrueStart = nStart;
					int nTrueEnd = nEnd;

					EMatchType eMatchType = EMatchType.None;
					if (nLength >= 5)
					{
						// Truncate
						nTrueEnd = nTrueStart + (nTrueEnd - nTrueStart) / (nLength - 1) * 4;
						eMatchType = EMatchType.Match_5;
					}
					else if (nLength >= 4)
					{
						eMatchType = eMatch4Type;
					}
					else if (nLength >= 3)
					{
						eMatchType = EMatchType.Match_3;
					}

					if (eMatchType != EMatchType.None)
					{
						CMatchBlock pMatch = new CMatchBlock();
						pMatch.m_eMatchType = eMatchType;
						pMatch.m_ePieceType = (PuzzlePiece.eMatchingPieceType)nType;
						pMatch.m_pSpan0 = new CSpan();
						if (bRow)
						{
							pMatch.m_pSpan0.BuildRowSpan(n, nStart, nEnd, eMatchType);
							pMatch.m_nCount += nLength;
						}
						else
						{
							pMatch.m_pSpan0.BuildColSpan(n, nStart, nEnd, eMatchType);
							pMatch.m_nCount += nLength;
						}
						pMatch.m_pSpan0.m_eMatchType = pMatch.m_eMatchType;
						pMatchBlocks.Add(pMatch);
					}

					i += SPAN_LINE_STRIDE;
					nStart = pSpanLine.m_spans[i];
				}
			}
		}

		/// <summary>
		/// Finds squares between each line and the next: two same-type runs of two or more form
		/// Match_Square when they overlap by at least two cells. Both whole runs become the block's
		/// spans, so a block can be wider than two cells.
		/// </summary>
		private void BuildSquareMatchesFromSpans(List<CMatchBlock> pMatchBlocks, SpanLine[] pSpanLines, int nNumSpanLines, bool bRow)
		{
			for (int nN0 = 0; nN0 < nNumSpanLines; ++nN0)
			{
				int i = 0;
				int nN1 = nN0 + 1;
				sbyte nStart0 = pSpanLines[nN0].m_spans[i];
				while (nStart0 >= 0)
				{
					sbyte nEnd0 = pSpanLines[nN0].m_spans[i + 1];
					sbyte nType0 = pSpanLines[nN0].m_spans[i + 2];
					if (nN1 < nNumSpanLines)
					{
						int j = 0;
						sbyte nStart1 = (sbyte)pSpanLines[nN1].m_spans[j];
						while (nStart1 >= 0)
						{
							sbyte nEnd1 = pSpanLines[nN1].m_spans[j + 1];
							sbyte nType1 = pSpanLines[nN1].m_spans[j + 2];

							if (nType0 == nType1)
							{
								if (nEnd0 - nStart1 >= 1 && nEnd1 - nStart0 >= 1)
								{
									CMatchBlock pMatch = new CMatchBlock();
									pMatch.m_eMatchType = EMatchType.Match_Square;
									pMatch.m_ePieceType = (PuzzlePiece.eMatchingPieceType)nType0;
									pMatch.m_pSpan0 = new CSpan();
									pMatch.m_pSpan1 = new CSpan();
									if (bRow)
									{
										pMatch.m_pSpan0.BuildRowSpan(nN0, nStart0, nEnd0, pMatch.m_eMatchType);
										pMatch.m_nCount += pMatch.m_pSpan0.m_nLength;
										pMatch.m_pSpan1.BuildRowSpan(nN1, nStart1, nEnd1, pMatch.m_eMatchType);
										pMatch.m_nCount += pMatch.m_pSpan1.m_nLength;
									}
									else
									{
										pMatch.m_pSpan0.BuildColSpan(nN0, nStart0, nEnd0, pMatch.m_eMatchType);
										pMatch.m_nCount += pMatch.m_pSpan0.m_nLength;
										pMatch.m_pSpan1.BuildColSpan(nN1, nStart1, nEnd1, pMatch.m_eMatchType);
										pMatch.m_nCount += pMatch.m_pSpan1.m_nLength;
									}
									pMatchBlocks.Add(pMatch);
								}
							}

							j += SPAN_LINE_STRIDE;
							nStart1 = (sbyte)pSpanLines[nN1].m_spans[j];
						}
					}

					i += SPAN_LINE_STRIDE;
					nStart0 = pSpanLines[nN0].m_spans[i];
				}
			}
		}

		/// <summary>
		/// Chooses blocks that do not overlap. Candidates are sorted with the higher EMatchType
		/// value first and then the larger cell count first, and each is taken only if none of its
		/// cells is already claimed. The caller's list is cleared first, so it holds only this
		/// pass's result.
		/// </summary>
		private void FilterMatchBlocks(List<CMatchBlock> pFilteredMatchBlocks)
		{
			ClearUsedSpots();
			pFilteredMatchBlocks.Clear();

			m_pMatchBlocks.Sort((a, b) => 
				{
					if (a.m_eMatchType == b.m_eMatchType)
					{
						if (a.m_nCount == b.m_nCount)
						{
							return 0;
						}
						return (a.m_nCount <= b.m_nCount) ? 1 : -1;
					}
					return ((int)a.m_eMatchType <= (int)b.m_eMatchType) ? 1 : -1;
				}
			);

			List<CMatchBlock> pFilteredSpans = pFilteredMatchBlocks;
			for (int i = 0; i < m_pMatchBlocks.Count; ++i)
			{
				CMatchBlock pBlock = m_pMatchBlocks[i];
				// Any shared cell rejects the whole block, so the block sorted earlier keeps the
				// cell.
				if (AreSpotsUsed(pBlock))
				{
					continue;
				}

				UseSpots(pBlock);
				pFilteredSpans.Add(pBlock);
			}
		}

		private void ClearUsedSpots()
		{
			for (int i = 0; i < m_nNumSpots; ++i)
			{
				m_spotUsed[i] = false;
			}
		}

		private bool AreSpotsUsed(CMatchBlock pBlock)
		{
			return AreSpotsUsed(pBlock.m_pSpan0) || AreSpotsUsed(pBlock.m_pSpan1);
		}

		private void UseSpots(CMatchBlock pBlock)
		{
			UseSpots(pBlock.m_pSpan0);
			UseSpots(pBlock.m_pSpan1);
		}

		/// <summary>
		/// Walks the span's inclusive rectangle using the same row-major index as the snapshot.
		/// </summary>
		private bool AreSpotsUsed(CSpan pSpan)
		{
			if (pSpan == null)
			{
				return false;
			}

			bool bUsed = false;
			for (int i = pSpan.m_oStart.row; i <= pSpan.m_oEnd.row; ++i)
			{
				for (int j = pSpan.m_oStart.col; j <= pSpan.m_oEnd.col; ++j)
				{
					int bsIndex = i * m_nColumns + j;
					bUsed |= m_spotUsed[bsIndex];
				}
			}
			return bUsed;
		}

		private void UseSpots(CSpan pSpan)
		{
			if (pSpan == null)
			{
				return;
			}

			for (int i = pSpan.m_oStart.row; i <= pSpan.m_oEnd.row; ++i)
			{
				for (int j = pSpan.m_oStart.col; j <= pSpan.m_oEnd.col; ++j)
				{
					int bsIndex = i * m_nColumns + j;
					m_spotUsed[bsIndex] = true;
				}
			}
		}

		/// <summary>
		/// Averages the local positions of the block's distinct cells, so a T's crossing cell
		/// counts once because of the set. An empty set returns the zero vector.
		/// </summary>
		public Vector3 CalcMatchCenterPosition(CSwapInfo pSwapInfo, CMatchBlock pMatchBlock)
		{
			HashSet<BoardSpot> pSpots = pMatchBlock.ToHashSet(m_pPuzzle);

			Vector3 vResult = Vector3.zero;
			float fCount = 0.0f;
			foreach (var item in pSpots)
			{
				vResult += item.localPosition;
				++fCount;
			}

			if (fCount > 0.0f)
			{
				vResult /= fCount;
			}

			return vResult;
		}

		/// <summary>
		/// Tests the two spans only; cells in m_ExtraSpotsByIndex are not checked.
		/// </summary>
		public bool IsCoordInBlock(CRPair pLoc, CMatchBlock pMatchBlock)
		{
			return IsCoordInSpan(pLoc, pMatchBlock.m_pSpan0) || IsCoordInSpan(pLoc, pMatchBlock.m_pSpan1);
		}

		private bool IsCoordInSpan(CRPair pLoc, CSpan pSpan)
		{
			if (pSpan == null)
			{
				return false;
			}

			return pLoc.row >= pSpan.m_oStart.row && pLoc.row <= pSpan.m_oEnd.row && pLoc.col >= pSpan.m_oStart.col && pLoc.col <= pSpan.m_oEnd.col;
		}

		/// <summary>
		/// Entries per span triple: start, end and piece type.
		/// </summary>
		private const int SPAN_LINE_STRIDE = 3;
		private const int MAX_SPANS_PER_LIST = 2;
		/// <summary>
		/// Entries budgeted per pair of cells when sizing SpanLine buffers.
		/// </summary>
		private const int SPAN_LIST_STRIDE = 4;
		private const int INITIAL_SPAN_POOL_CAPACITY = 2048;

		/// <summary>
		/// Holds up to MAX_SPANS_PER_LIST triples for a row and for a column; Clear marks both
		/// lists empty with -1 at their head.
		/// </summary>
		private class SpanList
		{
			public sbyte[] m_rowSpans = new sbyte[SPAN_LINE_STRIDE * MAX_SPANS_PER_LIST];
			public sbyte[] m_colSpans = new sbyte[SPAN_LINE_STRIDE * MAX_SPANS_PER_LIST];
			public SpanList()
			{
			}

			public void Clear()
			{
				m_rowSpans[0] = -1;
				m_colSpans[0] = -1;
			}
		}

		/// <summary>
		/// One row's or one column's runs as packed sbyte triples, so start and end values cannot
		/// exceed 127.
		/// </summary>
		private class SpanLine
		{
			public sbyte[] m_spans;

			public SpanLine(int slots)
			{
				// A line of n cells holds at most n / 2 runs of two or more cells, and each run
				// needs three entries, plus one terminator; sizing by four per pair plus one
				// covers that. Example: 8 cells give 4 * 4 + 1 = 17 entries, while 4 runs need 13.
				m_spans = new sbyte[(slots >> 1) * SPAN_LIST_STRIDE + 1];
			}

			/// <summary>
			/// Empties the line by putting the terminator at its head; old triples after it are
			/// never read.
			/// </summary>
			public void Clear()
			{
				m_spans[0] = -1;
			}
		}

		private int m_nColumns;
		private int m_nRows;
		private Puzzle m_pPuzzle;
		private List<CPotentialMatch> m_pPotentialMatches = new List<CPotentialMatch>();
		private bool m_bPotentialMatchesReady;
		/// <summary>
		/// Next position in crbActive for BuildPotentialMatches; ClearPotentialMatches resets it.
		/// </summary>
		private int m_nCurrPotentialMatchIndex;

		/// <summary>
		/// Counts analyzers constructed minus those finalized by the garbage collector.
		/// </summary>
		public static int ms_nInstanceCount = 0;

		// Building the board
		private SpanLine[] m_pRowSpanLines;
		private SpanLine[] m_pColSpanLines;
		private List<CSpan> m_pSpanPool;
		private int m_nCurrSpanPoolIndex;

		// Actual result
		private List<CMatchBlock> m_pMatchBlocks = new List<CMatchBlock>();
		
		private int m_nNumSpots;
		/// <summary>
		/// One flag per cell in row-major order, marking cells already claimed during
		/// FilterMatchBlocks.
		/// </summary>
		private bool[] m_spotUsed;

		// Some special tests for certain parameters not on the board at the moment.
		private bool m_bSwapTest;
		/// <summary>
		/// Read only by GetPiece when no snapshot is given, to redirect the two swapped
		/// coordinates.
		/// </summary>
		private CRPair m_crSwapFrom;
		private CRPair m_crSwapTo;

		private bool m_bFillTest;
		private CRPair m_crFillSpot;
		/// <summary>
		/// Piece that GetPiece returns for m_crFillSpot while a fill test is active and no snapshot
		/// is given.
		/// </summary>
		private PuzzlePiece m_ppFillTest;
	}
}
