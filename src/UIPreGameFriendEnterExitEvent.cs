/// <summary>
/// Empty ZGameEvent subclass: its type alone is the message, with no data.
/// </summary>
public class UIPreGameFriendEnterExitEvent : ZGameEvent
{
}
