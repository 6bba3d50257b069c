/// <summary>
/// Event carrying a single game state, set once in the constructor.
/// </summary>
public class GameStateEvent:ZGameEvent
{
	public Game.eStates state {
		get;
		private set;
	}

	public GameStateEvent(Game.eStates eState)
	{
		state = eState;
	}
}
