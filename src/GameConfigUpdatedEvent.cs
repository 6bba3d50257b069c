/// <summary>
/// Raised by GameConfig each time the remote config has been loaded or reloaded.
/// </summary>
public class GameConfigUpdatedEvent : ZGameEvent
{
	public GameConfigUpdatedEvent()
	{
	}
}
