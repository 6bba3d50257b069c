/// <summary>
/// The player's result on one level: the best stars and score so far, and for an event level
/// drawn from a pool, the level that was picked.
/// </summary>
public class LevelProgress
{
	public int stars;
	public int highScore;
	public string selectedLevel;

	/// <summary>
	/// Keeps the better of the two results, so a worse replay never lowers the record.
	/// </summary>
	public void Record(int nStars, int nScore)
	{
		if (nStars > stars)
		{
			stars = nStars;
		}
		if (nScore > highScore)
		{
			highScore = nScore;
		}
	}
}
