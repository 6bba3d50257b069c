/// <summary>
/// A UIButtonZ was clicked; dialog is the dialog the button sits in (null for none).
/// </summary>
public class UIMessageEvent : ZGameEvent
{
	public UIButtonZ buttonZ { get; private set; }
	public UIDialog dialog { get; private set; }

	public UIMessageEvent(UIButtonZ oButton, UIDialog oDialog) : base()
	{
		buttonZ = oButton;
		dialog = oDialog;
	}
}
