/*
 * Runs walker pieces, which step across the board each turn and enter from spawn points. Build
 * turns level data into spawn points and makes this instance the static get. Each turn
 * crMoveAndAddWalkers pauses board filling, moves walkers until none can move, waits for their
 * animations, spawns new walkers, waits again and reports whether anything walked. The round
 * counter rises once per move phase and drives the spawn cooldowns.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class WalkerManager
{
    public static WalkerManager get { get; private set; }

    WalkerData m_data;
    List<WalkerSpawn> m_spawns;

    /// <summary>
    /// Reused for each pass of MoveWalkers and cleared at its start.
    /// </summary>
    List<PuzzlePieceWalker> m_walkers; //doing this frameAlloc style, make sure we clear the list before filling it

    public int round { get; private set; }

    public void Build(WalkerData data)
    {
        get = this;
        m_walkers = new List<PuzzlePieceWalker>(64);

        m_spawns = new List<WalkerSpawn>();
        // With no spawn data the spawn list stays empty, so the spawn loop in TryAddNewWalkers
        // never runs.
        if (data == null || data.spawns == null || data.spawns.Count <= 0)
            return;

        m_data = data;

        for (int i = 0; i < data.spawns.Count; ++i)
        {
            var spawnDef = data.spawns[i];

            List<int> gaps = new List<int>();
            //turn the gaps into ints
            if(!string.IsNullOrEmpty(spawnDef.gaps))
            {
                // Gaps are a comma-separated list of ints, e.g. "2,0,3" becomes [2, 0, 3]; a
                // non-numeric entry makes Convert.ToInt32 throw.
                var strs = spawnDef.gaps.Trim().Split(',');
                foreach (var str in strs)
                {
                    var gap = System.Convert.ToInt32(str);
                    gaps.Add(gap);
                }
            }

            var gapDir = new CRPair(spawnDef.gapDirection);

            PieceSetData psd = Puzzle.get.puzzleLevelData.GetPieceSetData(spawnDef.pieceSetID);

            //turn the coords into spawns
            var strcoords = spawnDef.coords.Trim().Split(',');
            foreach (var strc in strcoords)
            {
                WalkerSpawn ws = new WalkerSpawn();
                ws.def = spawnDef;
                ws.bs = Puzzle.get.GetBoardSpot(new CRPair(strc));
                ws.psd = psd;
                // Every spawn built from the same definition shares this one gaps list, while each
                // keeps its own currGap position in it.
                ws.gaps = gaps;
                ws.gapDirection = gapDir;
                ws.lastSpawnTurn = 0;
                ws.lastKilledTurn = 0;
                m_spawns.Add(ws);
            }
        }

    }
    public void Destroy()
    {
    }

    public int CalcNumWalkers()
    {
        int numWalkers = 0;

        foreach( PuzzlePiece pp in Puzzle.get.inViewPieces)
        {
            if ( pp.isWalker )
                numWalkers++;
        }

        return numWalkers;
    }

    public WalkerSpawn FindSpawn(CRPair pos, CRPair direction)
    {
        //check if any are pointing at this spot, return it if it is
        if (direction.length2 <= 0)
            return null;

        // Steps from pos along direction until it leaves the board, returning the first spawn
        // whose spot lies on that line.
        for (BoardSpot spot = Puzzle.get.GetBoardSpot(pos); spot != null; spot = Puzzle.get.GetBoardSpot(spot.coordinates + direction) )
        {
            foreach (WalkerSpawn ws in m_spawns)
            {
                if (ws.bs.coordinates == spot.coordinates)
                    return ws;
            }
        }

        return null;
    }

    public IEnumerator crMoveAndAddWalkers(System.Action<bool> anyMoved)
    {
        // Filling stays paused with an effectively endless timeout until StopFillPause below.
        var fpID = Puzzle.get.SetFillPuaseAll(float.MaxValue);

        bool any = false;
        TryMoveWalkers();

        while (AreAnyWalkersWalking())
        {
            any = true;
            yield return null;
        }

        TryAddNewWalkers();

        while (AreAnyWalkersWalking())
        {
            any = true;
            yield return null;
        }

        Puzzle.get.StopFillPause(fpID);

        // Reports true only if at least one frame was spent waiting for walkers to finish walking.
        anyMoved(any);

        yield break;
    }
    public void TryMoveWalkers()
    {
        // Repeats passes until a pass in which no walker's TryWalk returns true, then counts one
        // round.
        while (MoveWalkers()) { }
        round += 1;
    }

    public bool MoveWalkers()
    {
        bool any = false;

        m_walkers.Clear();

        foreach (PuzzlePiece pp in Puzzle.get.inViewPieces)
        {
            if(pp != null)
            {
                if (pp.isWalker)
                {
                    if (!pp.GetWalker().IsWalking())
                        m_walkers.Add(pp.GetWalker());
                }
            }
        }
        // Walkers are gathered before any of them walks, so a pass only tries walkers that were
        // idle when it began.
        foreach (PuzzlePieceWalker pw in m_walkers)
        {
            any |= pw.TryWalk();
        }

        return any;
    }

    public bool AreAnyWalkersWalking()
    {
        // Scans all pieces, not just the in-view ones that MoveWalkers and CalcNumWalkers use.
        foreach (PuzzlePiece pp in Puzzle.get.allPieces)
        {
            if (pp != null && pp.isWalker)
            {
                var pw = pp.GetWalker();
                if (pw.IsWalking())
                    return true;
            }
        }
        return false;
    }

    private int SortSpawnsLRU(WalkerSpawn spawn1, WalkerSpawn spawn2)
    {
        if (spawn1.lastSpawnTurn == spawn2.lastSpawnTurn)
            return 0;

        // Orders spawns by lastSpawnTurn ascending, so the spawn that went longest without
        // spawning is tried first.
        return spawn1.lastSpawnTurn >= spawn2.lastSpawnTurn ? 1 : -1;
    }

    public void TryAddNewWalkers()
    {
        //pic a random spawn
        //check to see if it is on cooldown
        AIUtils.Shuffle(m_spawns);
        // The shuffle beforehand gives spawns with equal lastSpawnTurn no fixed order.
        m_spawns.Sort(SortSpawnsLRU);

        int numWalkers = CalcNumWalkers();

        for (int i = 0; i < m_spawns.Count; ++i)
        {
            // A max of zero or less means no overall walker limit.
            if (m_data.max > 0 && numWalkers >= m_data.max)
                break;

            var spawn = m_spawns[i];

            //check if its on cooldown, go to the next one if so
            int roundsSinceSpawned = WalkerManager.get.round - spawn.lastSpawnTurn;
            // Example: round 5, last spawn on round 3 and minMovesBetweenSpawns 3 gives 2 < 3, so
            // this spawn waits.
            if (roundsSinceSpawned < spawn.def.minMovesBetweenSpawns)
                continue; //cooldown not done
            int roundsSinceKilled = WalkerManager.get.round - spawn.lastKilledTurn;
            if (roundsSinceKilled < spawn.def.minMovesAfterKill)
                continue; //cooldown after killing not done

            if (spawn.def.max > 0 && spawn.count >= spawn.def.max)
                continue;



            if (spawn.gaps.Count > 0)
            {
                //is there a gap (zero) the length of this spawn away
                var gap = spawn.gaps[spawn.currGap];

                var at = spawn.bs.coordinates;

                //make sure i can spawn in these spots, they are clear
        
                bool ccc = true;

                // A gap of n needs the n spots stepping from the spawn along gapDirection to exist
                // and hold no walker; a gap of 0 always passes.
                for( int dGap = 0; dGap < gap; dGap++)
                {
                    at += spawn.gapDirection;
                    var bs = Puzzle.get.GetBoardSpot(at);

                    if (bs == null)
                    {
                        ccc = false;
                        break;
                    }
                    if (bs.puzzlePiece != null && bs.puzzlePiece.isWalker)
                    {
                        ccc = false;
                        break;
                    }
                }

                // A blocked gap skips this spawn without advancing currGap, so the same gap is
                // retried next time.
                if (!ccc)
                    continue;
                //the gap is covered, dont spawn this time
            }
            //check if the spot is swappable, non swappable, then continue, but dont advance the gaps
            if (!spawn.bs.swappable)
                continue;

            //kill the old thing if i spawn on it
            PuzzlePiece oldPiece = null;
            if (spawn.bs.puzzlePiece)
            {
                oldPiece = spawn.bs.puzzlePiece;
                // Any piece on the spawn spot is removed first and then passed to PlayIntro for
                // the new walker.
                oldPiece.RemoveFromBoard(PuzzlePieceDestroyed.types.normal);
            }

            //spawn, and maybe animate too?
            float depth = Puzzle.get.GetPieceDepth(); 
            PuzzlePiece pp2 = Puzzle.get.MakePiece(spawn.bs.coordinates, new BoardModsAndPiece(spawn.psd.nextWP, spawn.psd), depth, false, true);
            PuzzlePieceWalker ppWalker = pp2.GetWalker();

            var special = ppWalker.GetComponent<SpecialPiece>();
            if (special != null)
            {
                special.CreateFX();
            }

            ppWalker.PlayIntro(oldPiece);
                

            // Counts the new walker against the overall max for the rest of this loop.
            numWalkers += 1;
            //stats
            spawn.lastSpawnTurn = WalkerManager.get.round;
            if (spawn.gaps.Count > 0)
            {
                // Cycles through the gaps, e.g. with [2, 0, 3] and currGap 2 the next gap used is
                // index 0.
                spawn.currGap = (spawn.currGap + 1) % spawn.gaps.Count;
            }
            
        }
        
    }
}
