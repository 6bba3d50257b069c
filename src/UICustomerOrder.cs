using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The order bubble over a customer's head: one amount per item of the order, kept to what is still left;
/// it shows the first-customer hint for the round's first customer and goes once its pop-in is over.
/// </summary>
public class UICustomerOrder : MonoBehaviour
{
	public UIPanel m_PanelForOrderAmount;
	public List<UILabel> m_AmountLabels = new List<UILabel>();
	public GameObject m_FirstCustomerHint;
	public Transform m_Bubble;
	public float m_PopInTime = 0.3f;

	private Collectible m_Collectible;
	private List<Collectible.sub> m_Subs;
	private Actor m_Actor;
	private float m_fReadyTime;

	public void Setup(Collectible collectible, List<Collectible.sub> subs, bool bFirstCustomer, Actor actor)
	{
		m_Collectible = collectible;
		m_Subs = subs;
		m_Actor = actor;
		m_fReadyTime = Time.time + m_PopInTime;
		UIGlobal.setActiveSafe(m_FirstCustomerHint, bFirstCustomer);
		for (int i = 0; i < m_AmountLabels.Count; i++)
		{
			UIGlobal.setActiveSafe(m_AmountLabels[i], subs != null && i < subs.Count);
		}
		Refresh();
	}

	public void SetOffset(Vector3 offset)
	{
		Transform t = m_Bubble != null ? m_Bubble : transform;
		t.localPosition = offset;
	}

	void Update()
	{
		Refresh();
	}

	void Refresh()
	{
		if (m_Subs == null)
		{
			return;
		}
		for (int i = 0; i < m_Subs.Count && i < m_AmountLabels.Count; i++)
		{
			UIGlobal.setLabelTextSafe(m_AmountLabels[i], Mathf.Max(0, m_Subs[i].left).ToString());
		}
	}

	public IEnumerator DestroyWhenAble()
	{
		while (this != null && Time.time < m_fReadyTime)
		{
			yield return null;
		}
		if (this != null)
		{
			Destroy(gameObject);
		}
	}
}
