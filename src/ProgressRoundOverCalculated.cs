// Raised once a finished round's result is known.
public class ProgressRoundOverCalculated : ZGameEvent
{
	public bool m_PassedThisTime;
	public int m_Score;
	public int m_Stars;

	public ProgressRoundOverCalculated(bool bPassed, int nScore, int nStars)
	{
		m_PassedThisTime = bPassed;
		m_Score = nScore;
		m_Stars = nStars;
	}
}
