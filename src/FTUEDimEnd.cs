/// <summary>
/// Raised when an FTUE step lifts its dimming.
/// </summary>
public class FTUEDimEnd : ZGameEvent
{
}
