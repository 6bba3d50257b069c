/*
 * Waits one frame at a time until a Body appears under m_CharacterBuilder, then makes this caption
 * follow that Body's torso joint through a new offset parent.
 */
using UnityEngine;
using System.Collections;

public class CaptionCharacterFollow : MonoBehaviour 
{
	public GameObject m_CharacterBuilder;
	// Use this for initialization
	void Start () 
	{
		if(m_CharacterBuilder == null)
		{ return; }
		StartCoroutine(crAttachToTorso());
	}

	IEnumerator crAttachToTorso()
	{
		Body body = m_CharacterBuilder.GetComponentInChildren<Body>();
		while(body == null)
		{
			yield return null; 
			body = m_CharacterBuilder.GetComponentInChildren<Body>();
		}
		 
		Transform tTorso = body.GetAnchor(Body.Attachment.joints.torso_joint);
		// The offset starts at the torso and becomes a sibling of this object, so reparenting
		// under it keeps the caption's world position while UIOrderTorsoFollow eases the offset
		// after the joint.
		GameObject offset = new GameObject("offset_caption_character_follow");
		offset.transform.position = tTorso.position;
		offset.transform.parent = transform.parent;

		transform.parent = offset.transform;
		UIOrderTorsoFollow followScript = offset.AddComponent<UIOrderTorsoFollow>();
		followScript.Setup(tTorso);
	}
}
