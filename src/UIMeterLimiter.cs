using UnityEngine;

/// <summary>
/// A fill meter: fillAmount (0..1) sizes the fill widget between its empty and full widths.
/// </summary>
public class UIMeterLimiter : MonoBehaviour
{
	public UIWidget m_Fill;
	public int m_EmptyWidth = 0;
	public int m_FullWidth = 100;

	float m_fFillAmount;

	public float fillAmount
	{
		get { return m_fFillAmount; }
		set
		{
			// A total of zero gives NaN; the meter then shows empty.
			m_fFillAmount = float.IsNaN(value) ? 0f : Mathf.Clamp01(value);
			if (m_Fill != null)
			{
				m_Fill.width = Mathf.RoundToInt(Mathf.Lerp(m_EmptyWidth, m_FullWidth, m_fFillAmount));
			}
		}
	}
}
