/// <summary>
/// Raised for path follower actions; the action is fixed at construction.
/// </summary>
public class PathFollowerEvent : ZGameEvent
{
	public enum eActions
	{
		created,
		beginWalk,
		endWalk,
		destroyed,
	}

	public PathFollowerEvent(PathFollower follower, eActions a)
	{
		this.follower = follower;
		action = a;
	}

	public PathFollower follower { get; private set; }
	public eActions action { get; private set; }
}
