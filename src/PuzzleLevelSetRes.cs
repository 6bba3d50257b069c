using UnityEngine;

// The settings a chapter (level set) shares: its board background and the piece sets its levels
// can name.
public class PuzzleLevelSetRes : ScriptableObject
{
	public GameObject m_Background;
	public string m_BackgroundPath;
	public PuzzlePieceSet[] m_Sets = new PuzzlePieceSet[0];

	// Loads the background named by path when no prefab is set, and drops empty set entries.
	public void Build()
	{
		if (m_Background == null && !string.IsNullOrEmpty(m_BackgroundPath))
		{
			m_Background = Resources.Load(m_BackgroundPath) as GameObject;
		}
		if (m_Sets == null)
		{
			m_Sets = new PuzzlePieceSet[0];
		}
		m_Sets = System.Array.FindAll(m_Sets, ps => ps != null && !string.IsNullOrEmpty(ps.m_ID));
	}
}
