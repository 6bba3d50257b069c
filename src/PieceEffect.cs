using UnityEngine;
using System;
using System.Collections.Generic;

// An effect played on a piece or an object: an optional prefab built on it for m_duration seconds,
// an optional clip played on it and an optional sound.
[Serializable]
public class PieceEffect
{
	// The objects one play built, so a caller can stop them early.
	public class Instance
	{
		List<GameObject> m_Objects = new List<GameObject>();

		public void Add(GameObject go)
		{
			m_Objects.Add(go);
		}

		public void Destroy()
		{
			foreach (GameObject go in m_Objects)
			{
				if (go != null)
				{
					UnityEngine.Object.Destroy(go);
				}
			}
			m_Objects.Clear();
		}
	}

	public GameObject m_Prefab;
	public AnimationClip m_Clip;
	public string m_Sound;
	public float m_duration = 0.2f;
	public Vector3 m_Offset = Vector3.zero;

	// tParent overrides where the prefab is built (the piece by default); onBuilt is handed the
	// built object.
	public void PlayPieceEffect(PuzzlePiece pp, Transform tParent, Action<GameObject> onBuilt, Instance instance)
	{
		if (pp == null)
		{
			return;
		}
		if (m_Clip != null)
		{
			pp.PlayAnim(m_Clip, false, PuzzlePiece.eAnimLayers.effect, false);
		}
		GameObject go = Build(tParent != null ? tParent : pp.transform);
		if (go != null)
		{
			if (instance != null)
			{
				instance.Add(go);
			}
			if (onBuilt != null)
			{
				onBuilt(go);
			}
		}
	}

	public void PlayGameObjectEffect(GameObject goTarget)
	{
		if (goTarget == null)
		{
			return;
		}
		if (m_Clip != null)
		{
			Animation anim = goTarget.GetComponent<Animation>();
			if (anim != null)
			{
				anim.AddClip(m_Clip, m_Clip.name);
				anim.Play(m_Clip.name);
			}
		}
		Build(goTarget.transform);
	}

	GameObject Build(Transform tParent)
	{
		if (!string.IsNullOrEmpty(m_Sound))
		{
			zAudioController.Play(m_Sound);
		}
		if (m_Prefab == null)
		{
			return null;
		}
		GameObject go = UnityEngine.Object.Instantiate(m_Prefab, tParent, false);
		go.transform.localPosition = m_Offset;
		if (m_duration > 0f)
		{
			UnityEngine.Object.Destroy(go, m_duration);
		}
		return go;
	}
}
