/// <summary>
/// Raised by CounterProps whenever the number of props on the counter changes.
/// </summary>
public class CounterPropUpdateEvent : ZGameEvent
{
	public CounterPropUpdateEvent(int nItemCount)
	{
		itemCount = nItemCount;
	}

	public int itemCount { get; private set; }
}
