/*
 * Darkens every NGUI widget under this object while it is dimmed, and puts back the colours it
 * saved once the dim lifts.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Dims the NGUI widgets below this object by darkening their colour to m_DimAmount.
/// </summary>
public class FTUEFocusableNGUI : FTUEFocusable
{
	public float m_DimAmount = 0.4f;

	Dictionary<UIWidget, Color> m_OriginalColors = new Dictionary<UIWidget, Color>();

	protected override void Refresh(bool bAnimate)
	{
		if (isDimmed)
		{
			foreach (UIWidget w in GetComponentsInChildren<UIWidget>(true))
			{
				if (!m_OriginalColors.ContainsKey(w))
				{
					// Only the first colour seen is kept, so a repeated dim darkens from the
					// original rather than compounding; with 0.4, red 1.0 becomes 0.4, not 0.16.
					m_OriginalColors[w] = w.color;
				}
				Color c = m_OriginalColors[w];
				w.color = new Color(c.r * m_DimAmount, c.g * m_DimAmount, c.b * m_DimAmount, c.a);
			}
		}
		else
		{
			foreach (KeyValuePair<UIWidget, Color> kvp in m_OriginalColors)
			{
				if (kvp.Key != null)
				{
					kvp.Key.color = kvp.Value;
				}
			}
			m_OriginalColors.Clear();
		}
	}
}
