/*
 * Gives UIDayTimer the time left either until the active event's end date or until its next
 * challenge, chosen by m_TimerType.
 */
using System;
using UnityEngine;

public class UIDailyChallengeEventTimer : UIDayTimer {
	[Serializable]
	public enum TimerType {
		EndOfEvent = 0,
		TimeUntilNextChallenge = 1
	}
	
	public TimerType m_TimerType;
	
	public override TimeSpan TimeRemaining() {
		DailyChallengeEvent dce = DailyChallengeEventManager.instance.m_ActiveEvent;
		if (dce != null) {
			if (m_TimerType == TimerType.EndOfEvent) {
				return dce.m_EndDate - DateTime.Now;
			}
			if (m_TimerType == TimerType.TimeUntilNextChallenge) {
				return dce.GetTimeUntilNextChallenge();
			}
		}
		// This value is returned when no event is active or the timer type matches neither case.
		return TimeSpan.MinValue;
	}
	
	public override bool SimplifiedTimer(int hours) {
		return hours >= 24;
	}
}
