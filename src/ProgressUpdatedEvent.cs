/// <summary>
/// Raised when level progress changed and was saved; map nodes and progress toggles refresh on it.
/// </summary>
public class ProgressUpdatedEvent : ZGameEvent
{
}
