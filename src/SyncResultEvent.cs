/// <summary>
/// Raised when a sync with the server has finished; map nodes refresh on it.
/// </summary>
public class SyncResultEvent : ZGameEvent
{
}
