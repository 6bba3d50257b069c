using UnityEngine;

/// <summary>
/// Opens and closes the head's mouth on the animator events "MouthOpen" and "MouthClose" raised for
/// this head, through the "MouthOpen" bool of m_Animator.
/// </summary>
public class HeadTalkListener : MonoBehaviour
{
	public Animator m_Animator;

	void Awake()
	{
		if (m_Animator == null)
		{
			m_Animator = GetComponent<Animator>();
		}
	}

	void OnEnable()
	{
		ZEventSystem.AddListener<AnimatorEvent>(OnAnimatorEvent);
	}

	void OnDisable()
	{
		ZEventSystem.RemoveListener<AnimatorEvent>(OnAnimatorEvent);
	}

	void OnAnimatorEvent(AnimatorEvent e)
	{
		if (e.gameObject != gameObject || m_Animator == null)
		{
			return;
		}
		switch (e.animatorEvent)
		{
			case "MouthOpen":
				m_Animator.SetBool("MouthOpen", true);
				break;
			case "MouthClose":
				m_Animator.SetBool("MouthOpen", false);
				break;
		}
	}
}
