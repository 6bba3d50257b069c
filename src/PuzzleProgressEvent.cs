// The progress of a round towards its goal: the score, stars earned against the level's star
// scores, and how it ended. Raised on every change.
public class PuzzleProgressEvent : ZGameEvent
{
	public PuzzleProgressEvent(int nScoreGoal, System.Collections.Generic.List<int> starScores)
	{
		scoreGoal = nScoreGoal;
		m_StarScores = starScores;
	}

	System.Collections.Generic.List<int> m_StarScores;

	public int score { get; private set; }
	public int scoreGoal { get; private set; }
	public int stars { get; private set; }
	public bool goalAchieved { get; private set; }
	public bool quitFail { get; private set; }
	public bool roundOver { get; private set; }

	public void AdjustScore(int nScore)
	{
		score += nScore;
		int nStars = 0;
		if (m_StarScores != null)
		{
			while (nStars < m_StarScores.Count && score >= m_StarScores[nStars])
			{
				++nStars;
			}
		}
		if (nStars > stars)
		{
			stars = nStars;
			ZEventSystem.Raise(new StarEarnedEvent(stars));
		}
		ZEventSystem.Raise(this);
	}

	public void GoalAchieved()
	{
		goalAchieved = true;
		roundOver = true;
		ZEventSystem.Raise(this);
	}

	public void Failed()
	{
		roundOver = true;
		ZEventSystem.Raise(this);
	}

	// The player gave up the round.
	public void QuitFail()
	{
		quitFail = true;
		roundOver = true;
		ZEventSystem.Raise(this);
	}
}
