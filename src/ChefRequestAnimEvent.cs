using UnityEngine;

/// <summary>
/// Asks every enabled Chef to play an animation; m_Prop, when set, is the prop the animation puts
/// on the counter.
/// </summary>
public class ChefRequestAnimEvent : ZGameEvent
{
	public Chef.eParams m_anim;
	public GameObject m_Prop;

	public ChefRequestAnimEvent(Chef.eParams anim, GameObject prop)
	{
		m_anim = anim;
		m_Prop = prop;
	}
}
