/// <summary>
/// Event naming the game state that is ending and the state that comes next, both fixed at
/// construction.
/// </summary>
public class GameStateEndingEvent:ZGameEvent
{
	public Game.eStates ending {
		get;
		private set;
	}

	public Game.eStates next {
		get;
		private set;
	}

	public GameStateEndingEvent(Game.eStates eEnding, Game.eStates eNext)
	{
		ending = eEnding;
		next = eNext;
	}
}
