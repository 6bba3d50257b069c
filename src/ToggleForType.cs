using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Shows the object listed for one type (a gift or powerup type name) and hides the others.
/// </summary>
public class ToggleForType : MonoBehaviour
{
	[System.Serializable]
	public class Entry
	{
		public string m_Type;
		public GameObject m_Object;
	}

	public List<Entry> m_Entries = new List<Entry>();

	public string type { get; private set; }

	public void Toggle(string sType)
	{
		type = sType;
		foreach (Entry e in m_Entries)
		{
			if (e.m_Object != null)
			{
				e.m_Object.SetActive(e.m_Type == sType);
			}
		}
	}
}
