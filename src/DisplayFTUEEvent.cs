/// <summary>
/// Raised to show an FTUE message; m_Type says which panel shows it.
/// </summary>
public class DisplayFTUEEvent : ZGameEvent
{
	public enum eParams
	{
		None,
		Dialog,
		Tip,
		Objective
	}

	public eParams m_Type;
	public string m_Text;

	public DisplayFTUEEvent(eParams type, string sText)
	{
		m_Type = type;
		m_Text = sText;
	}
}
