/// <summary>
/// One walker spawn rule of a level: the piece set its walkers are built from, the spots they
/// appear on ("r,c" list), the gaps (free spots along gapDirection) kept between walkers in
/// turn, and its cooldowns and cap (0: no cap).
/// </summary>
[System.Serializable]
public class WalkerSpawnDef
{
	public string pieceSetID;
	public string coords;
	public string gaps;
	public string gapDirection;
	public int minMovesBetweenSpawns = 1;
	public int minMovesAfterKill = 0;
	public int max = 0;
}
