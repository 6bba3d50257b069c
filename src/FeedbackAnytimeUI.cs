/*
 * Inspector settings for an anytime-feedback button: animator, show duration and right-edge swipe
 * limits.
 */
using UnityEngine;

public class FeedbackAnytimeUI : MonoBehaviour
{
	public Animator			m_ButtonAnimator;

	public float			m_ShowButtonTime = 2.0f;

	[Range( 100f, 5000f )]
	public float			m_RightSwipeSpeedThreshold = 1000f;
	[Range( 0.001f, 0.25f )]
	public float			m_RightEdgePercent = 0.05f;

}
