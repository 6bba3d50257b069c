/*
 * Fits the main camera's orthographic size to show m_Width world units across, restoring the
 * previous size when disabled.
 */
using UnityEngine;

public class OrthographicSizeToFit : MonoBehaviour
{
	public float m_Width;

	private float m_OldSize;

	private void OnEnable()
	{
		m_OldSize = Camera.main.orthographicSize;
		float value = (float)Screen.width / (float)Screen.height;
		// Half the width over the aspect ratio gives the half-height, e.g. width 16 at 16:9 gives
		// 4.5.
		value = m_Width / 2f / value;
		Camera.main.orthographicSize = value;
	}

	private void OnDisable()
	{
		if (Camera.main != null)
		{
			Camera.main.orthographicSize = m_OldSize;
		}
	}
}
