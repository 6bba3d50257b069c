using System.Collections.Generic;

/// <summary>
/// A level's walkers: where they spawn and how many may be on the board at once (0: no cap).
/// </summary>
[System.Serializable]
public class WalkerData
{
	public List<WalkerSpawnDef> spawns = new List<WalkerSpawnDef>();
	public int max = 0;
}
