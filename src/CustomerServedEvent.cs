/// <summary>
/// Raised when a customer's order is filled and it turns to leave.
/// </summary>
public class CustomerServedEvent : ZGameEvent
{
}
