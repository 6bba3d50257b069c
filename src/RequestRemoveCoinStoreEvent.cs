/// <summary>
/// Asks for the coin store to close before something else opens.
/// </summary>
public class RequestRemoveCoinStoreEvent : ZGameEvent
{
	public RequestRemoveCoinStoreEvent() : base()
	{
	}
}
