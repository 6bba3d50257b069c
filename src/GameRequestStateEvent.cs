/// <summary>
/// Event carrying a requested game state and a fallback state that defaults to map, both set only
/// in the constructor.
/// </summary>
public class GameRequestStateEvent:ZGameEvent
{
	public Game.eStates requestState
	{
		get;
		private set;
	}

	public Game.eStates fallback
	{
		get;
		private set;
	}

	public GameRequestStateEvent(Game.eStates eState, Game.eStates fallbackState = Game.eStates.map)
	{
		requestState = eState;
		fallback = fallbackState;
	}
}
