/// <summary>
/// A popup is opening: HUD buttons that hide for popups go away.
/// </summary>
public class RequestHideForPopupCreate : ZGameEvent
{
	public RequestHideForPopupCreate() : base()
	{
	}
}
