using UnityEngine;

/// <summary>
/// The puzzle scene's restaurant set: the anchors customers stand at and the counter that
/// finished dishes fly to.
/// </summary>
public class Environment : MonoBehaviour
{
	public static Environment get { get; private set; }

	public Transform m_CustomerAnchor;
	public Transform m_CounterProp;

	void Awake()
	{
		get = this;
		if (m_CustomerAnchor == null)
		{
			m_CustomerAnchor = transform;
		}
		if (m_CounterProp == null)
		{
			m_CounterProp = transform;
		}
	}

	void OnDestroy()
	{
		if (get == this)
		{
			get = null;
		}
	}
}
