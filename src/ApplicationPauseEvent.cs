/// <summary>
/// Raised by zApplication when the application goes to the background (pause true) or comes back
/// (pause false).
/// </summary>
public class ApplicationPauseEvent : ZGameEvent
{
	public ApplicationPauseEvent(bool bPause)
	{
		pause = bPause;
	}

	public bool pause { get; private set; }
}
