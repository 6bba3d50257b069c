using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Shows the parts of a combo piece that belong to the mod it was merged from and hides the rest.
/// </summary>
public class EnableByPieceMod : MonoBehaviour
{
	[System.Serializable]
	public class Entry
	{
		public PuzzlePieceMod.eTypes m_Type;
		public GameObject m_Object;
	}

	public List<Entry> m_Entries = new List<Entry>();

	public PuzzlePieceMod.eTypes type { get; private set; }

	public void Setup(PuzzlePieceMod.eTypes eType)
	{
		type = eType;
		// An object listed under several types stays on if any of them is the given type.
		foreach (Entry e in m_Entries)
		{
			if (e.m_Object != null)
			{
				e.m_Object.SetActive(false);
			}
		}
		foreach (Entry e in m_Entries)
		{
			if (e.m_Object != null && e.m_Type == eType)
			{
				e.m_Object.SetActive(true);
			}
		}
	}
}
