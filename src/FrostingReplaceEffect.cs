/*
 * Shows one child object per puzzle-piece mod type: ActivateType switches the matching object on,
 * and disabling this component switches every listed object off again.
 */
using UnityEngine;

public class FrostingReplaceEffect : MonoBehaviour
{
	[System.Serializable]
	public class TypeToObject
	{
		public PuzzlePieceMod.eTypes m_ModType;

		public GameObject m_Object;
	}

	public System.Collections.Generic.List<TypeToObject> m_ReplaceTypeChildren;

	public void ActivateType(PuzzlePieceMod.eTypes type)
	{
		for (int i = 0; i < m_ReplaceTypeChildren.Count; i++)
		{
			if (m_ReplaceTypeChildren[i].m_ModType == type)
			{
				m_ReplaceTypeChildren[i].m_Object.SetActive(true);
				// Stops at the first match, so later entries with the same type stay off.
				break;
			}
		}
	}

	private void OnDisable()
	{
		for (int i = 0; i < m_ReplaceTypeChildren.Count; i++)
		{
			m_ReplaceTypeChildren[i].m_Object.SetActive(false);
		}
	}
}
