/// <summary>
/// Raised when the player's progress (such as a chosen head) changed and should be shown again.
/// </summary>
public class UserProgressUpdatedEvent : ZGameEvent
{
}
