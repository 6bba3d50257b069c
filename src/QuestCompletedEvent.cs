/// <summary>
/// Raised when a quest is completed; map nodes refresh their quest state on it.
/// </summary>
public class QuestCompletedEvent : ZGameEvent
{
}
