/// <summary>
/// Contract for receiving the chosen zUser whenever the friend selection changes.
/// </summary>
public interface FriendSelectedNotifcation
{
	void FriendSelectionChanged(zUser chosen);
}
