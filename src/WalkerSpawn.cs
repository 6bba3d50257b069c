using System.Collections.Generic;

/// <summary>
/// A spawn spot built from a WalkerSpawnDef, with its state: the turns of its last spawn and
/// last walker killed, how many of its walkers are on the board, and which gap comes next.
/// </summary>
public class WalkerSpawn
{
	public WalkerSpawnDef def;
	public BoardSpot bs;
	public PieceSetData psd;
	public List<int> gaps;
	public CRPair gapDirection;
	public int lastSpawnTurn;
	public int lastKilledTurn;
	public int count;
	public int currGap;
}
