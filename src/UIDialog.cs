using System.Collections;
using UnityEngine;

/// <summary>
/// On the root of each modal dialog UIGlobal shows: opens it, and closes it (after its UIPopupAnimator's
/// hide when there is one) and destroys it.
/// </summary>
public class UIDialog : MonoBehaviour
{
	bool m_bClosing;

	public bool isClosing
	{
		get { return m_bClosing; }
	}

	public void Show()
	{
		UIPopupAnimator animator = GetComponentInChildren<UIPopupAnimator>();
		if (animator != null)
		{
			animator.PlayShow();
		}
	}

	public void Close(bool bPlayAnim)
	{
		if (m_bClosing)
		{
			return;
		}
		m_bClosing = true;
		UIPopupAnimator animator = GetComponentInChildren<UIPopupAnimator>();
		if (bPlayAnim && animator != null && gameObject.activeInHierarchy)
		{
			StartCoroutine(crClose(animator));
		}
		else
		{
			Destroy(gameObject);
		}
	}

	IEnumerator crClose(UIPopupAnimator animator)
	{
		animator.PlayHide();
		while (animator != null && animator.IsAnimating())
		{
			yield return null;
		}
		Destroy(gameObject);
	}
}
