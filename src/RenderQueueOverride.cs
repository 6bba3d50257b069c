using UnityEngine;

/// <summary>
/// Draws the renderers below this object in render queue m_RenderQueue, so particles sort over the
/// NGUI panel they sit in. ForceUpdate applies it again after new renderers appear.
/// </summary>
public class RenderQueueOverride : MonoBehaviour
{
	public int m_RenderQueue = 3000;

	void Start()
	{
		ForceUpdate();
	}

	public void ForceUpdate()
	{
		foreach (Renderer r in GetComponentsInChildren<Renderer>(true))
		{
			if (r.material != null)
			{
				r.material.renderQueue = m_RenderQueue;
			}
		}
	}
}
