using UnityEngine;

/// <summary>
/// The common share scene and share UI that a share cutscene hands over to (Resources
/// "IntermittentShareManager").
/// </summary>
public class IntermittentShareManager : ScriptableObject
{
	public GameObject m_CommonScenePrefab;
	public GameObject m_CommonUIPrefab;

	static IntermittentShareManager s_Instance;

	public static IntermittentShareManager instance
	{
		get
		{
			if (s_Instance == null)
			{
				s_Instance = Resources.Load<IntermittentShareManager>("IntermittentShareManager");
				if (s_Instance == null)
				{
					s_Instance = CreateInstance<IntermittentShareManager>();
				}
			}
			return s_Instance;
		}
	}

	public GameObject GetCommonScenePrefab()
	{
		return m_CommonScenePrefab;
	}

	public GameObject GetCommonUIPrefab()
	{
		return m_CommonUIPrefab;
	}
}
