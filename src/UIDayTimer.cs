using System;
using UnityEngine;

/// <summary>
/// Drives a countdown label from TimeRemaining: whole days once SimplifiedTimer says so, hh:mm:ss below;
/// OnTimerEnd runs once each time the time runs out or there is nothing to count (TimeSpan.MinValue).
/// </summary>
public abstract class UIDayTimer : MonoBehaviour
{
	public UILabel m_TimerLabel;
	public bool m_ShowTimeOnly = true;

	bool m_bEnded;

	public virtual TimeSpan TimeRemaining()
	{
		return TimeSpan.MinValue;
	}

	public virtual bool SimplifiedTimer(int hours)
	{
		return hours >= 24;
	}

	public virtual void OnTimerEnd()
	{
	}

	void OnEnable()
	{
		m_bEnded = false;
		Refresh();
	}

	void Update()
	{
		Refresh();
	}

	// Timed on each frame, so a timer given its time after it is enabled (a sale's) counts it.
	void Refresh()
	{
		TimeSpan time = TimeRemaining();
		if (time.Ticks <= 0)
		{
			UIGlobal.setLabelTextSafe(m_TimerLabel, "00:00:00");
			if (!m_bEnded)
			{
				m_bEnded = true;
				OnTimerEnd();
			}
			return;
		}
		m_bEnded = false;
		int hoursLeft = 24 * time.Days + time.Hours;
		string remaining;
		if (SimplifiedTimer(hoursLeft))
		{
			if (m_ShowTimeOnly)
			{
				remaining = time.Days == 1 ? UIGlobal.Localize("#day_left") : UIGlobal.Localize("#Sale_Days_Remaining_Simple_Multiple", time.Days.ToString());
			}
			else
			{
				remaining = time.Days == 1 ? UIGlobal.Localize("#Sale_Days_Remaining_Single") : UIGlobal.Localize("#Sale_Days_Remaining_Multiple", time.Days.ToString());
			}
		}
		else
		{
			remaining = hoursLeft.ToString("00") + ":" + time.Minutes.ToString("00") + ":" + time.Seconds.ToString("00");
			if (!m_ShowTimeOnly)
			{
				remaining = UIGlobal.Localize("#Sale_Ends", remaining);
			}
		}
		UIGlobal.setLabelTextSafe(m_TimerLabel, remaining);
	}
}
