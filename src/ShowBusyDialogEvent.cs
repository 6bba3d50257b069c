/// <summary>
/// Shows or hides the busy dialog while something waits on a service; blockInput holds input off meanwhile.
/// </summary>
public class ShowBusyDialogEvent : ZGameEvent
{
	public readonly bool show;
	public readonly bool blockInput;
	public readonly bool dimBackground;

	public ShowBusyDialogEvent(bool bShow, bool bBlockInput, bool bDimBackground) : base()
	{
		show = bShow;
		blockInput = bBlockInput;
		dimBackground = bDimBackground;
	}
}
