/// <summary>
/// Holds the round's collectible, built from the level's collectible requirement.
/// </summary>
public class CollectibleManager
{
	public CollectibleManager(PuzzleLevel.CollectibleRequirement req, PuzzleLevelData levelData)
	{
		collectible = new Collectible(req, levelData);
	}

	public Collectible collectible { get; private set; }
}
