/// <summary>
/// Raised by the photo booth when the player has made a head choice.
/// </summary>
public class PhotoboothDoneEvent : ZGameEvent
{
}
