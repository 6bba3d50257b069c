using UnityEngine;

//Triggered whenever the clients time is syncronized with the servers time
public class NetworkTimeSetEvent : ZGameEvent {
	/// <summary>
	/// Carries no data; the event type alone signals the sync.
	/// </summary>
	public NetworkTimeSetEvent () {
	}
}
