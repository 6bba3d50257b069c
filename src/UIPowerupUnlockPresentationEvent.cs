/// <summary>
/// Game event whose only data is one presentation stage, set by its constructor.
/// </summary>
public class UIPowerupUnlockPresentationEvent : ZGameEvent
{
	public enum types
	{
		Start,
		PlayUnlockParticle,
		UnlockPowerup,
		End,
	}

	//power-up info:

	public types type;

	//constructors:

	public UIPowerupUnlockPresentationEvent(types e)
	{
		type = e;
	}
}
