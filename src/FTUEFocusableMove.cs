using UnityEngine;

/// <summary>
/// Brings this object in front of the FTUE dimmer by m_Offset on local Z while a dim is up and it
/// is lit, and puts it back when it is dimmed or the dim ends.
/// </summary>
public class FTUEFocusableMove : FTUEFocusable
{
	public Vector3 m_Offset = new Vector3(0f, 0f, -3f);

	bool m_bMoved;

	protected override void Refresh(bool bAnimate)
	{
		if (isFocused && !m_bMoved)
		{
			transform.localPosition += m_Offset;
			m_bMoved = true;
		}
		else if (!isFocused && m_bMoved)
		{
			transform.localPosition -= m_Offset;
			m_bMoved = false;
		}
	}
}
