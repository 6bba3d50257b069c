/// <summary>
/// Ends the screen wipe of a state change.
/// </summary>
public class DismissScreenWipe : ZGameEvent
{
	public DismissScreenWipe() : base()
	{
	}
}
