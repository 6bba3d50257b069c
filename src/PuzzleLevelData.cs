/*
 * Turns a PuzzleLevel and the game and set resources into the data one puzzle session plays from.
 * The constructor resolves piece set definitions across three layers (game, set, level), following
 * inheritance chains, into PieceSetData keyed by id. It also builds the fillers, add-on trackers,
 * match builders, collectible manager and a sorted tag string. During play, GetPieceSetData picks
 * what drops into a spot, which on egg levels can be a queued dropper, and GetAddOn rolls for
 * extra modifiers. CalcMicroEventsLeft estimates the remaining objective work. GetMapPieceSetData
 * returns null until BuildMapPieceSetData has run and again after ClearMapPieceSetData.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class PuzzleLevelData {
	/// <summary>
	/// Counts GetPieceSetData(BoardSpot) calls on egg levels until the next dropper request;
	/// int.MaxValue stands for "no further requests".
	/// </summary>
	int m_nDropperInsertCountdown;
	/// <summary>
	/// Indexed [row][column] from the split map rows; null before BuildMapPieceSetData and after
	/// ClearMapPieceSetData.
	/// </summary>
	PieceSetData[][] m_pPieceSetData;

	/// <summary>
	/// Raised in the constructor and lowered in the finalizer, so it counts instances not yet
	/// finalized.
	/// </summary>
	public static int ms_nInstanceCount = 0;
	/// <summary>
	/// Split keeps empty entries, so "A, B" yields three tokens ("A", "", "B"), and empty tokens
	/// still count as columns.
	/// </summary>
	public static char[] delimiters = " ,.:".ToCharArray();
	
	// Data needed to succinctly sum up a puzzle for logging
	public string sLevel { get; private set; } // This doubles as a level id
	public string sPuzzleID { get; private set; } // Keeps track of a unique id per game played so results from our many log entries can be matched up

	~PuzzleLevelData() {
		ms_nInstanceCount--;
	}

	public PuzzleLevelGame puzzleLevelGame { get; private set; }
	public PuzzleLevelSet puzzleLevelSet { get; private set; }
	public PuzzleLevel puzzleLevel { get; private set; }
	public PuzzleLevelGameRes puzzleLevelGameRes { get; private set; }
	public PuzzleLevelSetRes puzzleLevelSetRes { get; private set; }
	public int pID { get; private set; }
	public int columns { get; private set; }
	public int rows { get; private set; }
	public int scoreGoal { get; private set; }

	public PuzzleLevelData(PuzzleLevel pPuzzleLevel, PuzzleLevelGameRes puzzleLevelGameResIn) {
		ms_nInstanceCount++;

		// Generates an Id shared by a (common to group with) log entries for this puzzle progress
		pID = LocalSaveData.addInt("PuzzleID", 1);
		sPuzzleID = pID.ToString();
		Game.Get.levelSetPrefabs.Randomize();
		LevelInfo li = Game.Get.selected;
		PuzzleContext pc = Game.Get.puzzleContext;
		// With no puzzle context the id is the level number; otherwise the index is shown
		// one-based, so levelIndex 4 in mode "M" gives "M_5".
		if (pc == null) {
			sLevel = li.level.ToString();
		}
		else {
			sLevel = String.Format("{0}_{1}", pc.modeName, pc.activeCustomLevelInfo.levelIndex + 1);
		}


		puzzleLevel = pPuzzleLevel;
		puzzleLevelSet = li.puzzleLevelSet;
		puzzleLevelGame = li.puzzleLevelGame;
		// Randomize has already run above, so a level that disables color randomization undoes it
		// here.
		if (puzzleLevel.m_DisableColorRandomization) {
			Game.Get.levelSetPrefabs.Derandomize();
		}

		puzzleLevelGameRes = puzzleLevelGameResIn;
		puzzleLevelSetRes = li.loadPuzzleSetRes;
		// Built before its m_Sets are read into the layer list below.
		puzzleLevelSetRes.Build();

		// Column count comes from the first map row only, with empty tokens included.
		columns = puzzleLevel.m_Map[0].Split(delimiters).Length;
		rows = puzzleLevel.m_Map.Length;

		scoreGoal = li.scoreGoal;

		// Creates dictionaries to help recover piece checking parameters that would otherwise need to be stored on the PuzzlePiece's themselves
		string[] paNoShuffles = puzzleLevel.m_NoShuffle.Split(',');
		// Empty entries from trailing or doubled commas are dropped before each string is parsed
		// into a CRPair.
		noShuffleCRPairs = new List<CRPair>(paNoShuffles.Where(c => { return !string.IsNullOrEmpty(c); }).Select(c => new CRPair(c)));

		// Creates dictionaries to help recover piece checking parameters that would otherwise need to be stored on the PuzzlePiece's themselves
		string[] paPowSpotsStrings = puzzleLevel.m_PregamePowerupSpots.Split(',');
		validPregamePowerupLocs = new List<CRPair>(paPowSpotsStrings.Where(c => { return !string.IsNullOrEmpty(c); }).Select(c => new CRPair(c)));

		// Initializes all the PieceSetData
		pieceSets = new Dictionary<string, PieceSetData>();

		// Load Dropper Inserts
		dropperInserts = new List<DropperInsert>();

		addOnTrackers = new List<AddonTracker>();
		foreach(PuzzleLevel.WeightedPieceModLimited wpm in puzzleLevel.m_PieceAddOns) {
			addOnTrackers.Add(new AddonTracker(wpm));
		}

		// Holds one slot per eTypes name, so GetMatchBuilder can index by enum value. Each slot
		// holds the first level builder of that type, or null when the level defines none.
		int nTypes = System.Enum.GetNames(typeof(PuzzleLevel.MatchBuilder.eTypes)).Length;
		matchBuilders = new List<PuzzleLevel.MatchBuilder>(nTypes);
		for (int i = 0; i < nTypes; ++i) {
			matchBuilders.Add(puzzleLevel.m_MatchBuilders.Find(mb => { return (int)mb.m_Type == i; }));
		}

		// Make data structures for the fill
		fillerDict = new Dictionary<CRPair, Filler>();
		// The first fill becomes the default filler. Each of its coordinates maps to it, and
		// Dictionary.Add throws if two fills claim the same coordinate.
		foreach(FillerData fd in puzzleLevel.m_Fills) {
			Filler f = new Filler(fd);

			if (defaultFiller == null) defaultFiller = f;

			foreach(string s in fd.m_Coordinates) {
				fillerDict.Add(new CRPair(s), f);
			}
		}

		// Fetch ids used on and off the map
		mapIDs = new HashSet<string>(puzzleLevel.m_Map.SelectMany(row => row.Split(delimiters)).Where(s => !string.IsNullOrEmpty(s)));
		// The default filler is added explicitly because it may have no coordinates; the HashSets
		// drop repeated ids. "AllPieces" is added so GetFillNext can hand it out during long
		// post-round cascades.
		fillIDs = new HashSet<string>(AIUtils.EndWith<Filler>(fillerDict.Values, defaultFiller).SelectMany(f => f.allPSDs));
		allIDs = new HashSet<string>(AIUtils.EndWith<string>(mapIDs.Concat(fillIDs), "AllPieces"));

		Dictionary<string, PuzzlePieceSet> sets = null;
		List<Dictionary<string, PuzzlePieceSet>> setList = new List<Dictionary<string, PuzzlePieceSet>>();

		// Layer order is game, set, level (index 0 to 2). Searches run from the end, so a level
		// definition overrides a set one, which overrides a game one. A null array still adds an
		// empty dictionary to keep indices aligned, and a repeated m_ID within one layer keeps the
		// last entry.
		foreach (var pa in new PuzzlePieceSet[][] { puzzleLevelGameRes.m_Sets, puzzleLevelSetRes.m_Sets, puzzleLevel.m_Sets }) {
			sets = new Dictionary<string, PuzzlePieceSet>();
			setList.Add(sets);
			if (pa != null) {
				foreach (PuzzlePieceSet ps in pa) {
					sets[ps.m_ID] = ps;
				}
			}
		}

		// Create exclusions for the rest of the pieceSets
		string[] apsExlusions = BuildPieceSetExclusions();

		// Fetch ids for piece set ad-ons that appear on the puzzle board.
		List<string> mbBoardIDs = new List<string>();
		foreach(string s in allIDs) {
			// No break after a hit, so MysteryBox parameters are collected from every layer that
			// defines the id, not just the top one.
			for (int i = setList.Count - 1; i >= 0; --i) {
				PuzzlePieceSet ps;
				if (setList[i].TryGetValue(s, out ps)) {
					foreach (PuzzlePieceSet.WeightedPieceMod wpm in ps.m_PieceAddOns) {
						switch (wpm.m_ModType) {
						case PuzzlePieceSet.WeightedPieceMod.eMod.MysteryBox: {
								if (!string.IsNullOrEmpty(wpm.m_Parameter)) {
									mbBoardIDs.Add(wpm.m_Parameter);
								}
							}
							break;
						}
					}
				}
			}
		}

		// Add the piece sets that mystery boxes can hand out
		if (puzzleLevel.m_MysteryBoxData != null && puzzleLevel.m_MysteryBoxData.m_MysteryBoxContents != null) {
			// Ids that mystery boxes can hand out need PieceSetData even when no map or fill uses
			// them.
			foreach(PuzzleLevel.MysteryBoxContents mbc in puzzleLevel.m_MysteryBoxData.m_MysteryBoxContents) {
				foreach(var siwsj in mbc.m_ItemOptions) {
					allIDs.Add(siwsj.m_PieceSetID);
				}
			}
		}

		// Also add "walk in" pieceset for walkers
		if (puzzleLevel.m_WalkerData != null && puzzleLevel.m_WalkerData.spawns != null) {
			foreach(WalkerSpawnDef wsj in puzzleLevel.m_WalkerData.spawns) {
				allIDs.Add(wsj.pieceSetID);
			}
		}

		// Board mystery box ids are added only now because allIDs was being enumerated above, and
		// adding to a HashSet during enumeration would throw.
		foreach(string s in mbBoardIDs) {
			allIDs.Add(s);
		}

		// Build pieceSets
		foreach(string sid in allIDs) {
			// The top-most layer that defines sid is pushed first. Each m_Inherit is then searched
			// from that layer downward, skipping sets already on the stack. For example, with game
			// {A}, set {B inherits A} and level {C inherits B}, building "C" pushes C, B, then A,
			// leaving the most basic ancestor on top. A parent found in no lower layer ends the
			// chain, and ids defined in no layer get no PieceSetData.
			Stack<PuzzlePieceSet> pios = new Stack<PuzzlePieceSet>();
			for(int setIndex = setList.Count - 1; setIndex >= 0; --setIndex) {
				PuzzlePieceSet ps;
				if (setList[setIndex].TryGetValue(sid, out ps)) {
					pios.Push(ps);
					string inherit = ps.m_Inherit;
					while (!string.IsNullOrEmpty(inherit)) {
						PuzzlePieceSet psInh = null;
						for(; setIndex >= 0; --setIndex) {
							if (setList[setIndex].TryGetValue(inherit, out psInh) && !pios.Contains(psInh)) {
								break;
							}
						}
						if (setIndex < 0) {
							break;
						}
						pios.Push(psInh);
						inherit = psInh.m_Inherit;
					}
					break;
				}
			}

			if (pios.Count > 0) {
				pieceSets[sid] = new PieceSetData(pios, this, apsExlusions);
			}
		}

		// Build any pieces set from fill make
		foreach (PieceSetData pp in pieceSets.Values) {
			for (int i = 0; i < pp.pieceSetBase.m_Pieces.Length; i++) {
				if (pp.pieceSetBase.m_Pieces[i].m_PieceType == CommonLevelSetRes.ePrefabTypes.FromFill) {
					string sBaseID = puzzleLevel.m_Fills[0].m_FillLoop[0];
					PuzzlePieceSet baseSet = pieceSets[sBaseID].pieceSetBase;
					pp.pieceSetBase.m_Pieces = new PuzzlePieceSet.WeightedPiece[0];
					int nCopyTo = pp.pieceSetBase.m_Pieces.Length;
					while (baseSet.m_Inherit != string.Empty) {
						nCopyTo = pp.pieceSetBase.m_Pieces.Length;
						Array.Resize(ref pp.pieceSetBase.m_Pieces, pp.pieceSetBase.m_Pieces.Length + baseSet.m_Pieces.Length);
						Array.Copy(baseSet.m_Pieces, 0, pp.pieceSetBase.m_Pieces, nCopyTo, baseSet.m_Pieces.Length);
						baseSet = setList.Last(l => l.ContainsKey(baseSet.m_Inherit))[baseSet.m_Inherit];
					}

					nCopyTo = pp.pieceSetBase.m_Pieces.Length;
					Array.Resize(ref pp.pieceSetBase.m_Pieces, pp.pieceSetBase.m_Pieces.Length + baseSet.m_Pieces.Length);
					Array.Copy(baseSet.m_Pieces, 0, pp.pieceSetBase.m_Pieces, nCopyTo, baseSet.m_Pieces.Length);
					pp.BuildPieceSet(this, apsExlusions);
					break;
				}
			}
		}

		// Build the FTUE
		foreach (PuzzleFTUESteps fs in puzzleLevel.m_FTUESteps) {
			fs.Build();
		}

		// Build Collectible Info
		collectibleManager = new CollectibleManager(puzzleLevel.m_CollectibleInfo, this);
		// An interval of zero or less leaves the countdown at int.MaxValue, which in practice
		// never reaches zero.
		m_nDropperInsertCountdown = puzzleLevel.m_CollectibleAddInterval > 0 ? puzzleLevel.m_CollectibleAddInterval : int.MaxValue;

		// Runs last because tags read collectibleType and the built pieceSets.
		BuildTags();
	}

	// The PuzzlePiece uses this to double check whether a move violates match restrictions
	public List<CRPair> noShuffleCRPairs { get; private set; }

	// The PuzzlePiece uses this to double check whether pre-game powerups can be added to it
	public List<CRPair> validPregamePowerupLocs { get; private set; }

	// Track Microevent progress related stuff
	public CollectibleManager collectibleManager { get; private set; }
	public bool isTimed {  get { return puzzleLevel.isTimed; } }

	public HashSet<string> mapIDs { get; private set; }
	public HashSet<string> fillIDs { get; private set; }
	public HashSet<string> allIDs { get; private set; }

	Filler defaultFiller { get; set; }
	public Dictionary<CRPair, Filler> fillerDict { get; private set; }
	/// <summary>
	/// Sums over fillerDict.Values, where a filler appears once per mapped coordinate. A filler
	/// covering 3 spots therefore contributes 3 times, and the default filler counts only where it
	/// has coordinates.
	/// </summary>
	public int GetNumInFill(string setid) {
		int count = 0;
		foreach(Filler f in fillerDict.Values) {
			count += f.GetNumInFill(setid);
		}
		return count;
	}

	public PuzzleLevel.CollectibleRequirement.CTypes collectibleType { get { return collectibleManager.collectible.requirement.m_Type; } }

	// "Ad-ons" is a little vague, basically these are just match pieces that do more (nugget, swap, bandaged)
	public List<PuzzleLevel.MatchBuilder> matchBuilders { get; private set; }

	public Dictionary<string, PieceSetData> pieceSets { get; private set; }
	public List<DropperInsert> dropperInserts { get; private set; }
	/// <summary>
	/// Delays are stored relative to the previous entry. Example: the queue [3,2] means absolute
	/// times 3 and 5. A new request with delay 4 becomes 1 after passing the first entry and is
	/// inserted before the second, which drops to 1, giving [3,1,1] (absolute 3, 4, 5). An equal
	/// delay inserts ahead and leaves the next entry at 0.
	/// </summary>
	public void DropperRequest(PuzzleLevel.CollectibleRequirement.SubRequirement sr, int nDelay) {
		DropperInsert di = new DropperInsert(sr, nDelay);
		for (int i = 0; i < dropperInserts.Count; i++) {
			DropperInsert diTest = dropperInserts[i];
			int nDelayTest = di.delay - diTest.delay;
			if (nDelayTest <= 0) {
				dropperInserts.Insert(i, di);
				diTest.delay -= di.delay;
				return;
			} else {
				di.delay = nDelayTest;
			}
		}
		dropperInserts.Add(di);
	}

	/// <summary>
	/// A filler shared by several coordinates, or the default filler also mapped to coordinates, is
	/// reset more than once.
	/// </summary>
	public void ResetTimedFillForMove() {
		if (defaultFiller != null) {
			defaultFiller.ResetTimedFillForMove();
		}
		foreach (var kvp in fillerDict) {
			kvp.Value.ResetTimedFillForMove();
		}
	}

	/// <summary>
	/// Exclusions depend on the post-round state at call time, while the constructor built every
	/// set with the state current then.
	/// </summary>
	public void RebuildPieceSetData() {
		string[] apsExlusions = BuildPieceSetExclusions();
		foreach (PieceSetData psd in pieceSets.Values) {
			psd.BuildPieceSet(this, apsExlusions);
		}
	}

	public string[] BuildPieceSetExclusions() {
		// Always a single entry: "PR+" outside post-round or when no Puzzle exists, "PR-" during
		// post-round.
		return new string[] {(Puzzle.get == null || !Puzzle.get.isPostRound) ? "PR+" : "PR-" };
	}

	/// <summary>
	/// On egg levels every call ticks the countdown. At zero it resets to the interval and, if the
	/// active sub has fewer droppers on board than both its remaining count and the per-type
	/// maximum, doubles it and queues a dropper 1 to 3 calls out (Random.Range's int max is
	/// exclusive). Otherwise requests stop. With interval 5, the fifth call queues a dropper and
	/// sets the countdown to 10.
	/// </summary>
	public PieceSetData GetPieceSetData(BoardSpot bs = null) {

		if (collectibleType == PuzzleLevel.CollectibleRequirement.CTypes.Egg) {
			PuzzleLevel.CollectibleRequirement.SubRequirement sr = puzzleLevel.m_CollectibleInfo.m_Requirements[0];
			if (--m_nDropperInsertCountdown <= 0) {
				m_nDropperInsertCountdown = Puzzle.get.puzzleLevelData.puzzleLevel.m_CollectibleAddInterval;
				Collectible.sub collectibleAct = Puzzle.get.puzzleLevelData.collectibleManager.collectible.activeSubs[0];
				if (collectibleAct != null && collectibleAct.droppersOnBoard < Mathf.Min(collectibleAct.left, Puzzle.get.puzzleLevelData.puzzleLevel.m_CollectibleMaxPerType)) {
					m_nDropperInsertCountdown += Puzzle.get.puzzleLevelData.puzzleLevel.m_CollectibleAddInterval;
					DropperRequest(sr, UnityEngine.Random.Range(1, 4));
				} else {
					m_nDropperInsertCountdown = int.MaxValue;
				}
			}

			// Once the head's delay drops below zero it waits for a valid spawn coordinate,
			// staying queued and going further negative until one is requested. bs must be
			// non-null here.
			if (dropperInserts.Count > 0) {
				DropperInsert diWaiting = dropperInserts[0];
				if (--diWaiting.delay < 0) {
					foreach (string s in sr.m_ValidSpawns) {
						CRPair cr = new CRPair(s);
						if (bs.coordinates.Equals(cr)) {
							PieceSetData psdDropper = GetPieceSetData("EG");
							if (psdDropper == null) {
								// #diag
								Log.Error("Can't find a data to build our droppers");
							}
							else {
								AIUtils.PopFirst<DropperInsert>(dropperInserts);
								return psdDropper;
							}
							break;
						}
					}
				}
			}
		}

		string sFillNext = GetFillNext(bs);
		return GetPieceSetData(sFillNext);
	}

	/// <summary>
	/// A spot-specific filler wins. During post-round, once cascade matches exceed the configured
	/// limit, "AllPieces" is used; otherwise the default filler decides.
	/// </summary>
	string GetFillNext(BoardSpot bs) {
		Filler f;
		if (bs != null && fillerDict.TryGetValue(bs.coordinates, out f)) {
			return f.CalcNextFill();
		}
		if(Puzzle.get.isPostRound && Puzzle.get.puzzleLevelGameRes.m_CascadeSettings.m_PostRoundUseAllPiecesCascadeLimit < Puzzle.get.cascadeMatches) {
			return "AllPieces";
		}
		return defaultFiller.CalcNextFill();
	}

	/// <summary>
	/// Returns null both for a null id and for an id that has no built set.
	/// </summary>
	public PieceSetData GetPieceSetData(string sID) {
		PieceSetData psd;
		if (sID != null && pieceSets.TryGetValue(sID, out psd)) {
			return psd;
		}
		return null;
	}

	/// <summary>
	/// Map tokens without a built set, including empty ones, store null.
	/// </summary>
	public void BuildMapPieceSetData() {
		m_pPieceSetData = new PieceSetData[puzzleLevel.m_Map.Length][];
		for(int i = 0; i < puzzleLevel.m_Map.Length; ++i) {
			string sRow = puzzleLevel.m_Map[i];
			string[] asRow = sRow.Split(delimiters);
			m_pPieceSetData[i] = new PieceSetData[asRow.Length];
			for(int j = 0; j < asRow.Length; ++j) {
				string sCol = asRow[j];
				m_pPieceSetData[i][j] = GetPieceSetData(sCol);
			}
		}
	}

	public void ClearMapPieceSetData() {
		m_pPieceSetData = null;

		// This was added to try to get rid of memory crash in the middle of puzzles.  We don't need this, but it does help keep our memory useage flat.
		GC.Collect();
	}

	/// <summary>
	/// Returns null before building, after clearing, or when the row or column is past the stored
	/// jagged array.
	/// </summary>
	public PieceSetData GetMapPieceSetData(CRPair cr) {
		if (m_pPieceSetData == null) {
			return null;
		}
		if (cr.row >= m_pPieceSetData.Length) {
			// #diag // We can have nThread errors where we are dropping too many pieces that result in problems.
			return null;
		}
		PieceSetData[] apsdRow = m_pPieceSetData[cr.row];
		if (cr.col >= apsdRow.Length) { // #diag1
			return null;
		}
		return apsdRow[cr.col];
	}

	/// <summary>
	/// May return null when the level defines no builder of that type.
	/// </summary>
	public PuzzleLevel.MatchBuilder GetMatchBuilder(PuzzleLevel.MatchBuilder.eTypes mbType) {
		return matchBuilders[(int)mbType];
	}

	/// <summary>
	/// Matches on mod type and parameter; when nothing matches, a fresh tracker is returned without
	/// being stored, so its counts are not shared.
	/// </summary>
	public AddonTracker GetAOT(PuzzlePieceSet.WeightedPieceMod wpm) {
		foreach(AddonTracker aot in addOnTrackers) {
			if (aot.wpm.m_ModType == wpm.m_ModType && aot.wpm.m_Parameter == wpm.m_Parameter) {
				return aot;
			}
		}
		return new AddonTracker(wpm);
	}

	/// <summary>
	/// First a roll of 0 to 100 is spent against the set's own add-ons whose trackers can still
	/// add. With 10% and 20% and a roll of 25, the second wins (25-10-20 = -5). An add-on disabled
	/// in post-round is skipped without restoring the roll, so the next eligible one wins. Only
	/// matching-type prefabs then roll against the level-wide trackers, and percentages summing
	/// under 100 leave room for no add-on. psd must be non-null.
	/// </summary>
	public AddonTracker GetAddOn(PuzzlePiece ppPrefab, PieceSetData psd) {
		if (ppPrefab == null) {
			return null;
		}

		if(psd.modAddOn != null) {
			float fRollpsdAddOn = UnityEngine.Random.Range(0.0f, 100.0f);
			foreach(PieceSetData.ModAddOn psdao in psd.modAddOn) {
				if (!psdao.aot.canAdd) continue;
				fRollpsdAddOn -= psdao.wpm.m_Percentage;

				if (fRollpsdAddOn < 0.0f) {
					if (!psdao.aot.ppm.m_PostRoundSpawnDisabled || !Puzzle.get.isPostRound) {
						return psdao.aot;
					}
				}
			}
		}


		if (ppPrefab.IsMatchingType == false) return null;

		if (addOnTrackers.Count > 0) {
			float fRoll = UnityEngine.Random.Range(0.0f, 100.0f);
			foreach (AddonTracker aot in addOnTrackers) {
				if (!aot.canAdd) continue;
				fRoll -= aot.wpm.m_Percentage;
				if (fRoll <= 0) {
					return aot;
				}
			}
		}

		return null;
	}

	/// <summary>
	/// One tracker per level m_PieceAddOns entry, built in the constructor.
	/// </summary>
	public List<AddonTracker> addOnTrackers { get; private set; }

	public string tags { get; private set; }

	/// <summary>
	/// Keywords go into a set and are finally trimmed, sorted and comma-joined, so the string does
	/// not depend on HashSet order.
	/// </summary>
	void BuildTags() {
		HashSet<string> taKeywords = new HashSet<string>();

		// Level objective keyword
		taKeywords.Add("OBJ_" + (collectibleType != PuzzleLevel.CollectibleRequirement.CTypes.None ? collectibleType.ToString() : "Score"));

		// Level assistance keyword
		taKeywords.Add("AS_" + puzzleLevel.m_AssistanceStyle);

		// Is timed keyword
		if (isTimed) {
			taKeywords.Add("Timed");
		}

		// Ice block keyword
		if (puzzleLevel.m_IceBlocks.Count > 0) {
			taKeywords.Add("IceBlock");
		}

		// Transport keyword
		var aTransport = puzzleLevel.m_Transports;
		// One tag per distinct transport type.
		foreach(Transport.eTypes et in new HashSet<Transport.eTypes>(aTransport.Select(t => t.m_Type))) {
			taKeywords.Add(et.ToString());
		}

		// First time user experience keyword
		if (puzzleLevel.m_FTUESteps.Count > 0) {
			taKeywords.Add("FTUE");
		}

		// Fetch ids board ids and taKeywords
		int nMostTypes = 0;
		// Map sets log with true and add their board tags; fill sets below log with false and add
		// only their general tags.
		foreach(string s in mapIDs) {
			PieceSetData psd = GetPieceSetData(s);
			if (psd != null) {
				psd.log(true);
				taKeywords.UnionWith(psd.tags);
				taKeywords.UnionWith(psd.tagsBoard);
				nMostTypes = Mathf.Max(nMostTypes, psd.matchingTypes.Count);
			}
		}

		// Fetch ids from fill taKeywords
		foreach(string s in fillIDs) {
			PieceSetData psd = GetPieceSetData(s);
			if (psd != null) {
				psd.log(false);
				taKeywords.UnionWith(psd.tags);
				nMostTypes = Mathf.Max(nMostTypes, psd.matchingTypes.Count);
			}
		}

		// Records the largest matching-type count of any map or fill set, e.g. "C_5".
		taKeywords.Add("C_" + nMostTypes);

		if (!string.IsNullOrEmpty(puzzleLevel.m_Tags)) {
			// Add any custom level taKeywords
			taKeywords.UnionWith(puzzleLevel.m_Tags.Split(','));
		}

		// Build a reliable in the same order sting
		tags = string.Join(",", taKeywords.Select(s => s.Trim()).OrderBy(a => a).ToArray());
	}

	#region microeventsleft
	/// <summary>
	/// Starts from the remaining counts of the active subs plus the counts of requirements not yet
	/// reached, then converts to hits for some objective types. Egg: each dropper found is removed
	/// from the count. Its path down the first fill child to a basket adds occupied spots and
	/// blocks, falling droppers add their block plus the rows left, and touched ice blocks add
	/// their remaining hits once each. Each dropper still to come adds rows - 1; two remaining on 9
	/// rows add 16.
	/// </summary>
	public int CalcMicroEventsLeft() {
		int nLeft = 0;
		if (collectibleManager.collectible.activeSubs != null) {
			foreach (Collectible.sub sub in collectibleManager.collectible.activeSubs) {
				nLeft += sub.left;
			}
		}
		List<PuzzleLevel.CollectibleRequirement.SubRequirement> asr = collectibleManager.collectible.requirement.m_Requirements;
		for (int i = collectibleManager.collectible.subLevel; i < asr.Count; ++i) {
			nLeft += asr[i].m_Count;
		}
		switch (collectibleType) {
		case PuzzleLevel.CollectibleRequirement.CTypes.Egg: {
				int nDropperTotalHits = 0; // Movements dropper has to do before ready
				int nRows = puzzleLevel.rows;
				HashSet<IceBlock> hsIceBlock = new HashSet<IceBlock>();
				foreach (PuzzlePiece ppDropper in Puzzle.get.allPieces) {
					if (ppDropper.IsDropper == false) continue;

					--nLeft;
					BoardSpot bs = ppDropper.boardSpot;
					while (bs != null) {
						// Does spot have "hard" block 
						if (bs.puzzlePiece != null) {
							++nDropperTotalHits;
						}
						nDropperTotalHits += bs.m_Block;

						if (bs.isInIceBlock) {
							hsIceBlock.Add(bs.boardCell.iceBlock);
						}

						BoardCell bc = bs.boardCell.fillChildren[0];
						if (bc == null || bc.isBasket) {
							break;
						}
						bs = bc.boardSpot;
					}
				}
				foreach (BoardSpot bsFalling in Puzzle.get.m_pBlockedBoardSpots) {
					PuzzlePiece ppDropper = bsFalling.bmp.puzzlePiece;
					if (ppDropper != null && ppDropper.IsDropper) {
						--nLeft;
						nDropperTotalHits += bsFalling.m_Block;
						nDropperTotalHits += (nRows - ppDropper.boardSpot.coordinates.row);
						if (bsFalling.isInIceBlock) {
							hsIceBlock.Add(bsFalling.boardCell.iceBlock);
						}
					}
				}

				foreach (IceBlock oIceBlock in hsIceBlock) {
					nDropperTotalHits += oIceBlock.hitsLeft;
				}

				nDropperTotalHits += nLeft * (nRows - 1);

				nLeft = nDropperTotalHits;
			}
			break;
		// Cake hits plus the remaining hits of every ice block overlapping any cake, each counted
		// once.
		case PuzzleLevel.CollectibleRequirement.CTypes.Decorate: {
				nLeft = 0;
				List<Cake> acCake = Puzzle.get.cakes;
				HashSet<IceBlock> hsIceBlock = new HashSet<IceBlock>();
				for (int i=0; i < acCake.Count; ++i) {
					Cake cake = acCake[i];
					nLeft += cake.hitsLeft;

					// Add in hits for ice block
					foreach (IceBlock ib in IceBlock.iceBlocks) {
						if (cake.m_pCRBLocation.IsOverlapping(ib.crBlock)) {
							hsIceBlock.Add(ib);
						}
					}
				}

				foreach (IceBlock ib in hsIceBlock) {
					nLeft += ib.hitsLeft;
				}
			}
			break;
		// Yields 0 when there is no reveal manager or no hidden set.
		case PuzzleLevel.CollectibleRequirement.CTypes.BoardReveal: {
				nLeft = 0;
				BoardRevealManager oBoardRevealManager = Puzzle.get.m_pBoardRevealManager;
				if (oBoardRevealManager == null) {
					break;
				}

				HashSet<BoardReveal> hs = oBoardRevealManager.m_pHiddenBoardReveals;
				if (hs == null) {
					break;
				}

				HashSet<IceBlock> hsIceBlock = new HashSet<IceBlock>();
				foreach (BoardReveal br in hs) {
					nLeft += br.hitsLeft;

					// Add in hits for ice block
					foreach (IceBlock ib in IceBlock.iceBlocks) {
						if (br.m_pCRBLocation.IsOverlapping(ib.crBlock)) {
							hsIceBlock.Add(ib);
						}
					}
				}

				// Add ice block hits in
				foreach (IceBlock ib in hsIceBlock) {
					nLeft += ib.hitsLeft;
				}
			}
			break;
		case PuzzleLevel.CollectibleRequirement.CTypes.BuildPath:
			nLeft = Puzzle.get.followerManager.CalcHitsLeftEstimate();
			break;
		}

		// The goal only grows, so progress is the drop from the highest estimate: goal 20 and left
		// 5 give progress 15 and percentComplete 0.75.
		microEventsGoal = Mathf.Max(microEventsGoal, nLeft);
		microEventsLeft = nLeft;
		return nLeft;
	}

	public int microEventsGoal { get; private set; }
	public int microEventsLeft { get; private set; }
	public int microEventsProgress {  get { return Mathf.Max(0, microEventsGoal - microEventsLeft); } }
	public float percentComplete { get { return microEventsGoal <= 0 ? 0 : Mathf.Clamp01((float)microEventsProgress / microEventsGoal); } }
	#endregion

	/// <summary>
	/// delay is measured from the preceding queue entry, as maintained by DropperRequest.
	/// </summary>
	public class DropperInsert {
		PuzzleLevel.CollectibleRequirement.SubRequirement m_sub;

		public DropperInsert(PuzzleLevel.CollectibleRequirement.SubRequirement sr, int nDelay) {
			m_sub = sr;
			delay = nDelay;
		}

		public int delay { get; set; }
		public List<string> validSpawns { get { return m_sub.m_ValidSpawns; } }
	}

	/// <summary>
	/// Limits default to 9999. The limited constructor overrides only positive limits, and a null
	/// wpml leaves wpm null. InUse(false) lowers only onboard, so total counts every placement this
	/// puzzle.
	/// </summary>
	public class AddonTracker {
		public AddonTracker() {
			maxOnBoard = 9999;
			maxForPuzzle = 9999;
		}

		public AddonTracker(PuzzleLevel.WeightedPieceModLimited wpml) : this(wpml as PuzzlePieceSet.WeightedPieceMod) {
			if (wpml != null) {
				if (wpml.m_MaxOnBoard > 0) {
					maxOnBoard = wpml.m_MaxOnBoard;
				}
				if (wpml.m_MaxForPuzzle > 0) {
					maxForPuzzle = wpml.m_MaxForPuzzle;
				}
			}
		}

		public AddonTracker(PuzzlePieceSet.WeightedPieceMod wpm) : this() {
			this.wpm = wpm;
		}

		public PuzzlePieceSet.WeightedPieceMod wpm { get; private set; }
		/// <summary>
		/// Looks up the game-wide mod by mod type through the current Puzzle instance, not through
		/// the owning PuzzleLevelData.
		/// </summary>
		public PuzzlePieceMod ppm { get { return Puzzle.get.puzzleLevelData.puzzleLevelGameRes.m_PieceAddOns[(int)wpm.m_ModType]; } }
		public int onboard { get; private set; }
		public int total { get; private set; }
		public int maxOnBoard { get; private set; }
		public int maxForPuzzle { get; private set; }
		public bool canAdd {  get { return onboard < maxOnBoard && total < maxForPuzzle; } }
		public void InUse(bool bInUse) {
			if (bInUse) {
				++onboard;
				++total;
			} else {
				--onboard;
			}
		}
	}
}
