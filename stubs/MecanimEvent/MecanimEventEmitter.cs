// Stand-in for the Mecanim Event System plug-in's MecanimEventEmitter: watches the Animator on its
// object and sends each MecanimEvent of the current controller as a message (to this object, its
// parents or its children, as emitType says) when its state reaches the event's time.
using System.Collections.Generic;
using UnityEngine;

public class MecanimEventEmitter : MonoBehaviour
{
	public RuntimeAnimatorController animatorController;
	public Animator animator;
	public MecanimEventEmitTypes emitType = MecanimEventEmitTypes.Default;
	public List<MecanimEvent> events = new List<MecanimEvent>();

	int m_LastStateHash;
	float m_LastTime;

	void Start()
	{
		if (animator == null)
		{
			animator = GetComponent<Animator>();
		}
		if (animatorController == null && animator != null)
		{
			animatorController = animator.runtimeAnimatorController;
		}
	}

	public void SetController(RuntimeAnimatorController controller)
	{
		animatorController = controller;
		m_LastStateHash = 0;
		m_LastTime = 0f;
	}

	void LateUpdate()
	{
		if (animator == null || !animator.enabled || animatorController == null)
		{
			return;
		}
		AnimatorStateInfo info = animator.GetCurrentAnimatorStateInfo(0);
		bool bNewState = info.shortNameHash != m_LastStateHash;
		float fFrom = bNewState ? 0f : m_LastTime;
		float fTo = info.normalizedTime;
		m_LastStateHash = info.shortNameHash;
		m_LastTime = fTo;

		foreach (MecanimEvent e in events)
		{
			if (!string.IsNullOrEmpty(e.controllerName) && e.controllerName != animatorController.name)
			{
				continue;
			}
			if (Animator.StringToHash(e.stateName) != info.shortNameHash)
			{
				continue;
			}
			bool bDue = bNewState ? e.normalizedTime <= fTo : (e.normalizedTime > fFrom && e.normalizedTime <= fTo);
			if (bDue)
			{
				e.context = new EventContext { controllerId = animatorController.GetInstanceID(), layer = 0, stateHash = info.shortNameHash, tagHash = info.tagHash, current = e };
				Emit(e);
			}
		}
	}

	void Emit(MecanimEvent e)
	{
		object param = e.parameter;
		switch (emitType)
		{
			case MecanimEventEmitTypes.Upwards:
				for (Transform t = transform; t != null; t = t.parent)
				{
					Send(t.gameObject, e.functionName, param);
				}
				break;
			case MecanimEventEmitTypes.Broadcast:
				if (param == null)
				{
					BroadcastMessage(e.functionName, SendMessageOptions.DontRequireReceiver);
				}
				else
				{
					BroadcastMessage(e.functionName, param, SendMessageOptions.DontRequireReceiver);
				}
				break;
			default:
				Send(gameObject, e.functionName, param);
				break;
		}
	}

	static void Send(GameObject go, string sFunction, object param)
	{
		if (param == null)
		{
			go.SendMessage(sFunction, SendMessageOptions.DontRequireReceiver);
		}
		else
		{
			go.SendMessage(sFunction, param, SendMessageOptions.DontRequireReceiver);
		}
	}
}
