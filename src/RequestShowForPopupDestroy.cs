/// <summary>
/// A popup has closed: HUD buttons hidden for it come back.
/// </summary>
public class RequestShowForPopupDestroy : ZGameEvent
{
	public RequestShowForPopupDestroy() : base()
	{
	}
}
