// The stages of a round's presentation, raised as they happen: the board is set up, the intro and
// its FTUE end, the round starts, and at the end the last call and the result.
public class PuzzlePresentationEvent : ZGameEvent
{
	public enum types
	{
		IntroBoardSetup,
		IntroComplete,
		IntroFTUEComplete,
		LevelUnlock,
		Starting,
		PregameUIFinished,
		PowerupPregameFinish,
		MovesLeftRewardSpawnComplete,
		RoundOverLastCall,
		RoundOverGoalAchieved,
		RoundOverGoalFailed,
		FTUEDialogOn,
		FTUEDialogOff,
		AttaboyReactionTextCreated,
	}

	public PuzzlePresentationEvent(types eType, bool bStart)
	{
		type = eType;
		start = bStart;
	}

	public types type { get; private set; }
	public bool start { get; private set; }
}
