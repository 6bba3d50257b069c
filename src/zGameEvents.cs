/*
 * Declares event types derived from ZGameEvent; most carry no data, while DailyRewardEvents holds
 * a category and PlaySoundEvent holds a sound name.
 */
using UnityEngine;
public class SelectPlay : ZGameEvent
{
}
public class InboxNotificationEvent : ZGameEvent
{
}
public class EnterMapEvent : ZGameEvent
{   
}
public class ToggleMusicEvent : ZGameEvent
{
}
public class ToggleSfxEvent : ZGameEvent
{
}

public class DailyRewardEvents : ZGameEvent
{
	public enum types
	{
		KeyCollect,
		CoinCollect,
		ChestOpen,
		DaySuccess,
		KeyCharge,
		ChestCollectPowerup,
	}
	
	public DailyRewardEvents(types e)
	{
		type = e;
	}
	
	/// <summary>
	/// Set only in the constructor, so an event's category stays fixed once created.
	/// </summary>
	public types type { get; private set; }
}
public class PlaySoundEvent : ZGameEvent
{
	public PlaySoundEvent(string sSoundName)
    {
		soundName = sSoundName;
    }
    public string soundName { get; set; }
}
