/// <summary>
/// Raised around a share screenshot: true while the picture is taken, false for the generic one.
/// </summary>
public class ToggleElementsForScreenshotEvent : ZGameEvent
{
	public bool m_ScreenshotTaken;

	public ToggleElementsForScreenshotEvent(bool bScreenshotTaken)
	{
		m_ScreenshotTaken = bScreenshotTaken;
	}
}
