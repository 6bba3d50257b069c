using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A character's body: an animated rig with named joints that heads, hats and props attach to.
/// The head sits on the neck joint at m_HeadScale, and the body's skin takes the head's colour.
/// </summary>
public class Body : AnimatorUtils
{
	[Serializable]
	public class Attachment
	{
		// The rig's joint objects carry these names.
		public enum joints
		{
			neck_joint,
			torso_joint,
			root_joint,
			left_hand_joint,
			right_hand_joint
		}

		public joints m_Joint;
		public GameObject m_Prefab;
		public float m_Scale = 1f;
	}

	public float m_HeadScale = 1f;

	public HeadBase headBase { get; private set; }

	// Instances built by Attach, oldest first; m_Props are those a caller may pop off again.
	protected List<GameObject> m_Attached = new List<GameObject>();
	protected List<GameObject> m_Props = new List<GameObject>();

	Dictionary<Attachment.joints, Transform> m_Anchors = new Dictionary<Attachment.joints, Transform>();

	protected virtual void OnEnable()
	{
		if (m_Animator == null)
		{
			m_Animator = GetComponent<Animator>();
		}
	}

	protected virtual void OnDisable()
	{
		StopAllCoroutines();
	}

	/// <summary>
	/// The joint of that name anywhere below the body; the body itself when the rig lacks it.
	/// </summary>
	public Transform GetAnchor(Attachment.joints joint)
	{
		Transform t;
		if (!m_Anchors.TryGetValue(joint, out t) || t == null)
		{
			t = AIUtils.FindChildRecursive(transform, joint.ToString());
			if (t == null)
			{
				t = transform;
			}
			m_Anchors[joint] = t;
		}
		return t;
	}

	public void Attach(List<Attachment> attachments)
	{
		if (attachments == null)
		{
			return;
		}
		foreach (Attachment a in attachments)
		{
			if (a != null)
			{
				Attach(a.m_Prefab, a.m_Joint, a.m_Scale, true);
			}
		}
	}

	/// <summary>
	/// Builds the prefab on the joint at the given scale. A prop (bProp) can be popped off again
	/// with PopProp; every attached instance goes when the body's heads and props are removed.
	/// </summary>
	public GameObject Attach(GameObject prefab, Attachment.joints joint, float fScale = 1f, bool bProp = true)
	{
		if (prefab == null)
		{
			return null;
		}
		Transform tAnchor = GetAnchor(joint);
		GameObject go = Instantiate(prefab, tAnchor, false);
		go.transform.localPosition = Vector3.zero;
		go.transform.localRotation = Quaternion.identity;
		go.transform.localScale = prefab.transform.localScale * fScale;
		go.layer = gameObject.layer;
		m_Attached.Add(go);
		if (bProp)
		{
			m_Props.Add(go);
		}
		return go;
	}

	/// <summary>
	/// Moves an existing object onto the joint, keeping its world placement; the body does not own it.
	/// </summary>
	public void Attach(Transform t, Attachment.joints joint)
	{
		if (t != null)
		{
			t.parent = GetAnchor(joint);
		}
	}

	/// <summary>
	/// Puts the head on the neck joint, handing back any head already there.
	/// </summary>
	public void AttachHead(HeadBase head, bool bUpdateSkinColor)
	{
		if (head == null)
		{
			return;
		}
		if (headBase != null && headBase != head)
		{
			RemoveHead();
		}
		headBase = head;
		head.gameObject.SetActive(true);
		head.Anchor(GetAnchor(Attachment.joints.neck_joint), m_HeadScale);
		if (bUpdateSkinColor)
		{
			UpdateSkinColor(head);
		}
	}

	/// <summary>
	/// Takes the head off: a pooled head goes back to its pool, any other is destroyed.
	/// </summary>
	public void RemoveHead()
	{
		HeadBase head = headBase;
		headBase = null;
		if (head == null)
		{
			return;
		}
		m_Attached.Remove(head.gameObject);
		m_Props.Remove(head.gameObject);
		if (head.pool != null)
		{
			head.pool.ReturnHead(head);
		}
		else
		{
			Destroy(head.gameObject);
		}
	}

	/// <summary>
	/// Tints the body's skin to the head's colour; a black (unset) head colour keeps the body's own.
	/// </summary>
	public void UpdateSkinColor(HeadBase head)
	{
		SkinColorModifier modifier = GetComponent<SkinColorModifier>();
		if (modifier == null || head == null)
		{
			return;
		}
		modifier.m_TintColor = modifier.m_FromColor;
		modifier.m_TintOutlineColor = modifier.m_FromOutlineColor;
		if (!head.m_SkinColor.Equals(Color.black))
		{
			modifier.m_TintColor = head.m_SkinColor;
			modifier.m_TintOutlineColor = head.m_SkinOutlineColor;
		}
		modifier.UpdateSkinTexture();
	}
}
