using UnityEngine;
using Wellezo.Core.Util;

/// <summary>
/// Model object for:
/// Total possible collectable items
/// Total possible number of collected items
/// </summary>
public class CollectionProgressUpdatedEvent : ZGameEvent
{
	/// <summary>
	/// Raised through the event system; collected is not checked against total.
	/// </summary>
	public CollectionProgressUpdatedEvent(int nCollected, int nTotal)
	{
		collected = nCollected;
		total = nTotal;
	}

	public int collected { get; private set; }
	public int total { get; private set; }
}
