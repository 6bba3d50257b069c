using UnityEngine;

/// <summary>
/// The character beside the round's objective; it cheers (the "Cheer" trigger) when the player
/// collects well.
/// </summary>
public class ObjectiveCharacter : MonoBehaviour
{
	public Animator m_Animator;

	public static ObjectiveCharacter get { get; private set; }

	void OnEnable()
	{
		get = this;
		if (m_Animator == null)
		{
			m_Animator = GetComponentInChildren<Animator>();
		}
	}

	void OnDisable()
	{
		if (get == this)
		{
			get = null;
		}
	}

	public void DoCheer()
	{
		if (m_Animator != null)
		{
			m_Animator.SetTrigger("Cheer");
		}
	}
}
