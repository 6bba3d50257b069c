using UnityEngine;

/// <summary>
/// Plays a popup's show and hide clips; IsAnimating holds while one runs (screens wait on it before acting).
/// </summary>
public class UIPopupAnimator : MonoBehaviour
{
	public Animation m_Animation;
	public string m_ShowClip = "PopupShow";
	public string m_HideClip = "PopupHide";
	// Used for a clip the animation lacks.
	public float m_DefaultTime = 0.25f;

	float m_fEndTime;

	void Awake()
	{
		if (m_Animation == null)
		{
			m_Animation = GetComponent<Animation>();
		}
	}

	public void PlayShow()
	{
		Play(m_ShowClip);
	}

	public void PlayHide()
	{
		Play(m_HideClip);
	}

	void Play(string clip)
	{
		float fLength = m_DefaultTime;
		if (m_Animation != null && !string.IsNullOrEmpty(clip) && m_Animation[clip] != null)
		{
			m_Animation.Play(clip);
			fLength = m_Animation[clip].length;
		}
		m_fEndTime = Time.unscaledTime + fLength;
	}

	public bool IsAnimating()
	{
		return Time.unscaledTime < m_fEndTime || (m_Animation != null && m_Animation.isPlaying);
	}
}
