/// <summary>
/// Empty event type; raising it is the whole signal, carrying no data.
/// </summary>
public class UIViralGateUnlockPurchasedEvent : ZGameEvent {
}
