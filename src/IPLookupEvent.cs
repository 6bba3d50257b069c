/// <summary>
/// Declares no members of its own beyond those inherited from ZGameEvent.
/// </summary>
public class IPLookupEvent : ZGameEvent
{
}
