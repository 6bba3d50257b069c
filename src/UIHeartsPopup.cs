using System;
using UnityEngine;

/// <summary>
/// The map's hearts popup (Map.showHeartsPopup): the player's lives and, while one is missing,
/// the time until the next comes back.
/// </summary>
public class UIHeartsPopup : MonoBehaviour
{
	public UILabel m_LivesLabel;
	public UILabel m_TimerLabel;

	void Update()
	{
		ProgressTracking.Life life = Game.Get.progressTracking.life;
		UIGlobal.setLabelTextSafe(m_LivesLabel, life.lives.ToString());
		DateTime oNext;
		TimeSpan time = life.hasTimerStarted(out oNext) ? oNext - ProgressTracking.UtcNow : TimeSpan.Zero;
		UIGlobal.setLabelTextSafe(m_TimerLabel, time.Ticks > 0 ? ((int)time.TotalHours).ToString("00") + ":" + time.Minutes.ToString("00") + ":" + time.Seconds.ToString("00") : string.Empty);
	}
}
