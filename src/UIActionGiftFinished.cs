using System.Collections;
using UnityEngine;

/// <summary>
/// Ends the gift presentation by calling Finished either at once or after fast-forwarding the gift
/// animation for m_TimeToClose seconds.
/// </summary>
public class UIActionGiftFinished : UIAction {
    public UIGiftPresent m_GiftUIComponent;
    public Animator m_GiftAnimator;
    public float m_FastFwdSpeed = 2.5f;
    public float m_TimeToClose = 2.0f;

    public override IEnumerator Execute() {
        var animStateInfo = m_GiftAnimator.GetCurrentAnimatorStateInfo(0);
        // A normalizedTime above 1 means layer 0's current state has already played through to its
        // end.
        if (animStateInfo.normalizedTime > 1) {
            m_GiftUIComponent.Finished();
        } else {
            m_GiftAnimator.speed = m_FastFwdSpeed;
            gameObject.SetActive(false);

            yield return new WaitForSeconds(m_TimeToClose);
            m_GiftUIComponent.Finished();
        }
        yield break;
    }
}
