using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A customer or friend body. eParams names its animator parameters (the enum order must stay in
/// step with the lookup built from it in Awake); Play sets a state's bool.
/// </summary>
public class Actor : Body
{
	public enum eParams
	{
		Invalid,
		Idle,
		Counter,
		Version,
		Touched,
		Impatient,
		WalkToCounter,
		WalkToCounter2,
		WalkToWait,
		Happy,
		Exit,
		Eat,
		EatCount,
		Cheer,
		AmbientToGoPickup,
		AmbientReappear,
		PathFollowCustomer,
		ReactionCheer,
		TriggerLocalPhotoPose
	}

	public CustomerTypes customerType = CustomerTypes.Default;

	public bool isInFtueState { get; set; }

	/// <summary>
	/// False once the actor has gone back to its pool or been switched off.
	/// </summary>
	public bool isActive
	{
		get { return this != null && enabled && gameObject.activeInHierarchy; }
	}

	List<int> m_AnimatorParams;
	RuntimeAnimatorController m_DefaultController;
	Vector3 m_vRootJointPosition;
	Quaternion m_qRootJointRotation;

	protected override void Awake()
	{
		base.Awake();
		m_AnimatorParams = AIUtils.ConstructAnimatorParamsLookupFromEnum<eParams>();
		if (m_Animator != null)
		{
			m_DefaultController = m_Animator.runtimeAnimatorController;
		}
		Transform tRoot = GetAnchor(Attachment.joints.root_joint);
		m_vRootJointPosition = tRoot.localPosition;
		m_qRootJointRotation = tRoot.localRotation;
	}

	public void Play(eParams play)
	{
		m_Animator.SetBool(m_AnimatorParams[(int)play], true);
	}

	public void ParamSet(eParams param, bool bValue)
	{
		m_Animator.SetBool(m_AnimatorParams[(int)param], bValue);
	}

	public void ParamSet(eParams param, int nValue)
	{
		m_Animator.SetInteger(m_AnimatorParams[(int)param], nValue);
	}

	public void ParamSet(eParams param, float fValue)
	{
		m_Animator.SetFloat(m_AnimatorParams[(int)param], fValue);
	}

	public void ParamSetTrigger(eParams param)
	{
		m_Animator.SetTrigger(m_AnimatorParams[(int)param]);
	}

	public Collider GetCollider()
	{
		return GetComponentInChildren<Collider>(true);
	}

	public void hideHead()
	{
		if (headBase != null)
		{
			headBase.gameObject.SetActive(false);
		}
	}

	/// <summary>
	/// Hands the newest prop to the caller: the body no longer removes it.
	/// </summary>
	public GameObject PopProp()
	{
		if (m_Props.Count == 0)
		{
			return null;
		}
		GameObject prop = m_Props[m_Props.Count - 1];
		m_Props.RemoveAt(m_Props.Count - 1);
		m_Attached.Remove(prop);
		return prop;
	}

	public void RemoveHeadsAndProps()
	{
		RemoveHead();
		foreach (GameObject go in m_Attached)
		{
			if (go != null)
			{
				Destroy(go);
			}
		}
		m_Attached.Clear();
		m_Props.Clear();
	}

	/// <summary>
	/// Puts back the controller the body was built with and clears what the last user set on it.
	/// </summary>
	public void ResetControllerAndEvents()
	{
		if (m_Animator == null)
		{
			return;
		}
		m_Animator.runtimeAnimatorController = m_DefaultController;
		MecanimEventEmitter emitter = GetComponent<MecanimEventEmitter>();
		if (emitter != null)
		{
			emitter.SetController(m_DefaultController);
		}
		customerType = CustomerTypes.Default;
		isInFtueState = false;
	}

	/// <summary>
	/// Undoes root motion on the rig's root joint; a rig without one is left alone.
	/// </summary>
	public void ResetRootJoint()
	{
		Transform tRoot = GetAnchor(Attachment.joints.root_joint);
		if (tRoot == transform)
		{
			return;
		}
		tRoot.localPosition = m_vRootJointPosition;
		tRoot.localRotation = m_qRootJointRotation;
	}
}
