using UnityEngine;

/// <summary>
/// A HUD button that goes away while a popup is up (RequestHideForPopupCreate) and comes back when it closes
/// (RequestShowForPopupDestroy). CancelHideForPopup keeps it up through the next popup (the one it opens);
/// IsReady is false while it is hidden or still moving.
/// </summary>
public class UIHideForPopupCancelable : MonoBehaviour
{
	// The part that hides; the button's first child when left empty.
	public GameObject m_HideObject;
	public float m_TransitionTime = 0.25f;

	bool m_bCancelHide;
	bool m_bHidden;
	float m_fReadyTime;
	ZEventBank m_EventBank;

	public bool CancelHideForPopup
	{
		get { return m_bCancelHide; }
		set { m_bCancelHide = value; }
	}

	public bool IsReady
	{
		get { return !m_bHidden && Time.unscaledTime >= m_fReadyTime; }
	}

	protected virtual void Awake()
	{
		if (m_HideObject == null && transform.childCount > 0)
		{
			m_HideObject = transform.GetChild(0).gameObject;
		}
	}

	protected virtual void OnEnable()
	{
		m_EventBank = new ZEventBank(
			ZEventBank.Listener<RequestHideForPopupCreate>(OnRequestHideForPopupCreate),
			ZEventBank.Listener<RequestShowForPopupDestroy>(OnRequestShowForPopupDestroy)
			);
	}

	protected virtual void OnDisable()
	{
		m_EventBank.RemoveAll();
	}

	void OnRequestHideForPopupCreate(RequestHideForPopupCreate e)
	{
		if (m_bCancelHide)
		{
			m_bCancelHide = false;
			return;
		}
		if (!m_bHidden)
		{
			m_bHidden = true;
			m_fReadyTime = Time.unscaledTime + m_TransitionTime;
			UIGlobal.setActiveSafe(m_HideObject, false);
		}
	}

	void OnRequestShowForPopupDestroy(RequestShowForPopupDestroy e)
	{
		if (m_bHidden)
		{
			m_bHidden = false;
			m_fReadyTime = Time.unscaledTime + m_TransitionTime;
			UIGlobal.setActiveSafe(m_HideObject, true);
		}
	}
}
