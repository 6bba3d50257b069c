/*
 * Keeps a row of props parented under this object, oldest first, spaced by m_PropSpacing. A
 * ChefRequestAnimEvent carrying a prop adds it at the end of the row. A "PickupCounterProp"
 * animator event destroys the first prop and moves the rest forward. Each change raises a
 * CounterPropUpdateEvent with the new count, and the static get points at the enabled instance.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The dishes and doggy bags on the restaurant counter. The chef's ChefRequestAnimEvent puts its prop
/// here; a customer's "PickupCounterProp" animator event takes the oldest away. Every change raises
/// a CounterPropUpdateEvent.
/// </summary>
public class CounterProps : MonoBehaviour
{
	public Vector3 m_PropSpacing = new Vector3(0.5f, 0f, 0f);

	public static CounterProps get { get; private set; }

	List<GameObject> m_Props = new List<GameObject>();
	ZEventBank m_EventBank;

	public int Count
	{
		get
		{
			// Props destroyed elsewhere leave null entries, so they are dropped first to keep the
			// count and the next slot right.
			m_Props.RemoveAll(p => p == null);
			return m_Props.Count;
		}
	}

	void OnEnable()
	{
		get = this;
		m_EventBank = new ZEventBank(
			ZEventBank.Listener<ChefRequestAnimEvent>(OnChefRequestAnimEvent),
			ZEventBank.Listener<AnimatorEvent>(OnAnimatorEvent));
	}

	void OnDisable()
	{
		m_EventBank.RemoveAll();
		if (get == this)
		{
			get = null;
		}
	}

	public GameObject AddProp(GameObject prefab)
	{
		if (prefab == null)
		{
			return null;
		}
		GameObject prop = Instantiate(prefab, transform, false);
		// The count before adding is the new prop's slot: with two props it lands at twice the
		// spacing, (1, 0, 0) by default.
		prop.transform.localPosition = m_PropSpacing * Count;
		m_Props.Add(prop);
		ZEventSystem.Raise(new CounterPropUpdateEvent(Count));
		return prop;
	}

	public void TakeProp()
	{
		if (Count == 0)
		{
			return;
		}
		GameObject prop = m_Props[0];
		m_Props.RemoveAt(0);
		Destroy(prop);
		// Re-spaces the remaining props from slot 0 so the row has no gap.
		for (int i = 0; i < m_Props.Count; i++)
		{
			m_Props[i].transform.localPosition = m_PropSpacing * i;
		}
		ZEventSystem.Raise(new CounterPropUpdateEvent(m_Props.Count));
	}

	void OnChefRequestAnimEvent(ChefRequestAnimEvent e)
	{
		if (e.m_Prop != null)
		{
			AddProp(e.m_Prop);
		}
	}

	void OnAnimatorEvent(AnimatorEvent e)
	{
		if (e.animatorEvent == "PickupCounterProp")
		{
			TakeProp();
		}
	}
}
