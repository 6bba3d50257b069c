/// <summary>
/// Raised when the player logs out; views of friends and logged-in state clear on it.
/// </summary>
public class LogoutEvent : ZGameEvent
{
}
