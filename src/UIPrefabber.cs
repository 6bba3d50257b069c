using UnityEngine;

// Builds UI prefabs under the primary UI panel (at the top of the scene while there is none).
public static class UIPrefabber
{
	public static GameObject Build(GameObject prefab)
	{
		return Build(prefab, null);
	}

	// As Build(prefab), and a non-null sText goes into the copy's first label.
	public static GameObject Build(GameObject prefab, string sText)
	{
		Transform tParent = null;
		if (UIGlobal.instance != null && UIGlobal.instance.m_PrimaryUIPanel != null)
		{
			tParent = UIGlobal.instance.m_PrimaryUIPanel.transform;
		}
		GameObject go = Prefabber.Build(prefab, tParent, true, true);
		if (go != null && sText != null)
		{
			UILabel[] labels = go.GetComponentsInChildren<UILabel>(true);
			if (labels.Length > 0)
			{
				labels[0].text = sText;
			}
		}
		return go;
	}
}
