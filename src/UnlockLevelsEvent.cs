/// <summary>
/// Raised when levels are unlocked; map nodes refresh their locks on it.
/// </summary>
public class UnlockLevelsEvent : ZGameEvent
{
}
