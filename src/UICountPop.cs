/*
 * Shows a count in the label with the given color, restarts each assigned position, scale and
 * alpha tween from its start, then schedules this object's destruction 1.5 seconds later.
 */
using UnityEngine;

public class UICountPop : MonoBehaviour
{
    public UILabel m_CountLabel;
    public TweenPosition m_TweenPos;
    public TweenScale m_TweenScale;
    public TweenAlpha m_TweenAlpha;

    public void Play(int nCount, Color color)
    {
        // "N0" adds group separators and drops decimals, so 12345 becomes "12,345" under an
        // English culture.
        m_CountLabel.text = nCount.ToString("N0");
        m_CountLabel.color = color;

        if (m_TweenPos != null)
        {
            // Resetting first makes a tween replay from its start even if it has already run.
            m_TweenPos.ResetToBeginning();
            m_TweenPos.PlayForward();
        }

        if (m_TweenScale != null)
        {
            m_TweenScale.ResetToBeginning();
            m_TweenScale.PlayForward();
        }

        if (m_TweenAlpha != null)
        {
            m_TweenAlpha.ResetToBeginning();
            m_TweenAlpha.PlayForward();
        }

        ZDestroy.Destroy(gameObject, 1.5f, true);
    }
}
