/// <summary>
/// The coin store has closed.
/// </summary>
public class HideCoinStoreEvent : ZGameEvent
{
	public HideCoinStoreEvent() : base()
	{
	}
}
