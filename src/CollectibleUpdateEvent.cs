// Raised when the collectible a level collects changes: a new part of the goal is queued or
// enabled, some were collected, or a move made no progress on it.
public class CollectibleUpdateEvent : ZGameEvent
{
	public enum eAction
	{
		queued,
		enabled,
		collected,
		moveNoProgress,
		completed,
	}

	public CollectibleUpdateEvent(Collectible c, eAction eAct)
	{
		collectible = c;
		action = eAct;
	}

	public Collectible collectible { get; private set; }
	public eAction action { get; private set; }
}
