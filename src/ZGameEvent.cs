/// <summary>
/// Empty base class for event types, such as the cutscene events.
/// </summary>
public class ZGameEvent { }
