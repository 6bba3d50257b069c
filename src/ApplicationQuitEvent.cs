/// <summary>
/// Raised by zApplication when the application quits.
/// </summary>
public class ApplicationQuitEvent : ZGameEvent
{
	public ApplicationQuitEvent()
	{
	}
}
