/*
 * Shows, every frame, the countdown to the start of the announceable game event. Once the start
 * has passed, or when there is no such event, it shows a downloads-available message, or a
 * requirements-not-met message if the user is below the event's level. At 24 hours or more the
 * label shows days; below that it shows a zero-padded time.
 */
using UnityEngine;
using System;

public class UIGameEventAnnounceTimer : MonoBehaviour
{
	public UILabel m_TimerLabel;
	public GameObject m_ObjectToHide;
	public bool m_ShowTimeOnly = true;
	public bool m_CheckShowTimer = true;
	
	public void OnEnable()
	{
		GameEvent eventData = GameEventManager.get.announceableEvent;

		if(eventData != null && m_CheckShowTimer)
		{
			// When m_CheckShowTimer is set, m_ObjectToHide is shown only if the event's
			// announcement enables its timer.
			UIGlobal.setActiveSafe(m_ObjectToHide, eventData.m_Data.m_AnnouncementShowTimer);
		}
	}
	
	public TimeSpan TimeRemaining()
	{
		GameEvent eventData = GameEventManager.get.announceableEvent;
		if (eventData != null)
			return (eventData.GetStartDate() - DateTime.Now);
		
		// MinValue has negative ticks, so Update treats a missing event like one that has started.
		return  TimeSpan.MinValue;
	}
	
	public bool SimplifiedTimer(int hours)
	{
		return (hours >= 24);
	}
	
	
	private void Update()
	{
		TimeSpan time = TimeRemaining();
		if(time.Ticks <= 0)
		{
			string remainingString2 = "#GameEvent_DownloadsAvailable";
			GameEvent eventData = GameEventManager.get.announceableEvent;

			if(eventData != null && eventData.IsUserAtMinLevel() == false)
			{
				remainingString2 = "#GameEvent_RequirementsNotMet";
			}

			UIGlobal.setLabelTextSafe(m_TimerLabel, Localization.Get(remainingString2));
		}
		else
		{
			// Total hours including days, so 1 day 3 hours gives 27 and uses day text, while 5h 7m
			// 9s shows "05:07:09".
			int hoursLeft = 24 * time.Days + time.Hours;
			string remainingString = string.Empty;
			if(SimplifiedTimer(hoursLeft))
			{
				if(m_ShowTimeOnly)
				{
					if (time.Days == 1)
						remainingString = UIGlobal.Localize("#day_left");
					else
						remainingString = UIGlobal.Localize("#Sale_Days_Remaining_Simple_Multiple", time.Days.ToString());
				}
				else
				{
					if (time.Days == 1)
						remainingString = UIGlobal.Localize("#Sale_Days_Remaining_Single");
					else
						remainingString = UIGlobal.Localize("#Sale_Days_Remaining_Multiple", time.Days.ToString());
				}

			}
			else
			{
				remainingString = hoursLeft.ToString("00") + ":" + time.Minutes.ToString("00") + ":" + time.Seconds.ToString("00");
				if(m_ShowTimeOnly == false)
				{
					remainingString = UIGlobal.Localize("#Sale_Ends", remainingString);
				}
			}
			UIGlobal.setLabelTextSafe(m_TimerLabel, remainingString);
		}
	}
}
