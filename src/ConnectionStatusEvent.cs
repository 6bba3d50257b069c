/// <summary>
/// Raised when the connection to the back end is gained or lost; logged-in views refresh on it.
/// </summary>
public class ConnectionStatusEvent : ZGameEvent
{
}
