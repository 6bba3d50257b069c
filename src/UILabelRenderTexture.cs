using UnityEngine;

/// <summary>
/// A label drawn into a texture (for styled text): a text change is asked for and the texture is redrawn
/// once, at the end of the frame.
/// </summary>
public class UILabelRenderTexture : MonoBehaviour
{
	public UILabel m_Label;
	public UITexture m_Texture;

	private string m_PendingText;
	private int m_RenderCount;

	public int renderCount
	{
		get { return m_RenderCount; }
	}

	public void RequestTextChange(string text)
	{
		m_PendingText = text;
	}

	void LateUpdate()
	{
		if (m_PendingText == null)
		{
			return;
		}
		UIGlobal.setLabelTextSafe(m_Label, m_PendingText);
		m_PendingText = null;
		if (m_Texture != null)
		{
			m_Texture.MarkAsChanged();
		}
		m_RenderCount++;
	}
}
