/// <summary>
/// Raised by zApplication once, when the application has started.
/// </summary>
public class ApplicationLaunchedEvent : ZGameEvent
{
	public ApplicationLaunchedEvent()
	{
	}
}
