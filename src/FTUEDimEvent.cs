using System.Collections.Generic;

/// <summary>
/// Raised when an FTUE step dims the scene: every focusable whose types meet none of
/// m_UndimmedTypes is dimmed. m_Animate fades rather than switching at once.
/// </summary>
public class FTUEDimEvent : ZGameEvent
{
	public List<FTUEFocusable.FTUEDimType> m_UndimmedTypes;
	public bool m_Animate;

	public FTUEDimEvent(List<FTUEFocusable.FTUEDimType> undimmedTypes, bool bAnimate)
	{
		m_UndimmedTypes = undimmedTypes;
		m_Animate = bAnimate;
	}
}
