using UnityEngine;

/// <summary>
/// A piece that grows a layer each time it is built up by a merge. The layer count is handed to
/// the combo piece that consumes it (destroyedByPieceModCount).
/// </summary>
public class PuzzlePieceBuildOnMerge : MonoBehaviour
{
	public int m_StartLayer = 1;
	public int m_MaxLayer = 3;
	public Animator m_Animator;

	int m_nLayer = -1;

	public int layer
	{
		get { return m_nLayer < 0 ? m_StartLayer : m_nLayer; }
	}

	/// <summary>
	/// Adds a layer, up to the maximum; returns false when the piece was already full.
	/// </summary>
	public bool AddLayer()
	{
		if (layer >= m_MaxLayer)
		{
			return false;
		}
		m_nLayer = layer + 1;
		if (m_Animator != null)
		{
			m_Animator.SetInteger("layer", m_nLayer);
		}
		return true;
	}
}
