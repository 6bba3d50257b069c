/// <summary>
/// Raised when a customer starts walking in.
/// </summary>
public class CustomerEnterEvent : ZGameEvent
{
}
