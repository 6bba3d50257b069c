/// <summary>
/// Asks for the coin store; UIGlobal shows it and reports IsCoinStoreShowing until it is hidden.
/// </summary>
public class ShowCoinStoreEvent : ZGameEvent
{
	public ShowCoinStoreEvent() : base()
	{
	}
}
