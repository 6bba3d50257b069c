using UnityEngine;

/// <summary>
/// A hand pointing at a tap-to-activate piece. It shows after the piece has been idle on the board
/// for m_ShowDelay seconds and is turned off for good once the piece is tapped.
/// </summary>
public class TapHintHand : MonoBehaviour
{
	public GameObject m_Hand;
	public float m_ShowDelay = 3.0f;

	bool m_bTapEnabled = true;
	float m_fIdleTime = 0.0f;

	public bool tapEnabled { get { return m_bTapEnabled; } }

	void OnEnable()
	{
		m_fIdleTime = 0.0f;
		ShowHand(false);
	}

	void Update()
	{
		if (!m_bTapEnabled)
		{
			return;
		}
		m_fIdleTime += Time.deltaTime;
		if (m_fIdleTime >= m_ShowDelay)
		{
			ShowHand(true);
		}
	}

	public void disableTap()
	{
		m_bTapEnabled = false;
		ShowHand(false);
	}

	void ShowHand(bool bShow)
	{
		if (m_Hand != null && m_Hand.activeSelf != bShow)
		{
			m_Hand.SetActive(bShow);
		}
	}
}
