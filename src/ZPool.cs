using System.Collections;
using System.Collections.Generic;
using UnityEngine;

// Builds copies of a prefab (which needs a ZPooledGameObject) under a parent and lends them out:
// Get hands out an available copy, building one when none is left, and a copy comes back when its
// deactivate is called. Enumerating the pool gives every copy it holds, lent out or not.
public class ZPool : IEnumerable<ZPooledGameObject>
{
	public static readonly Vector3 OFF_SCREEN = new Vector3(10000f, 10000f, 0f);

	public GameObject m_prefab;
	public Transform m_tParent;
	// Parked copies stay switched on and are moved off screen instead of being switched off.
	public bool m_bHideOffScreen;

	private readonly List<ZPooledGameObject> m_All = new List<ZPooledGameObject>();
	private readonly List<ZPooledGameObject> m_Available = new List<ZPooledGameObject>();

	public ZPool(GameObject prefab, Transform tParent) : this(prefab, tParent, 0, false)
	{
	}

	public ZPool(GameObject prefab, Transform tParent, int nPrebuild, bool bHideOffScreen)
	{
		m_prefab = prefab;
		m_tParent = tParent;
		m_bHideOffScreen = bHideOffScreen;
		SetCapacity(nPrebuild);
	}

	public int available
	{
		get
		{
			Prune();
			return m_Available.Count;
		}
	}

	public int inuse
	{
		get
		{
			Prune();
			return m_All.Count - m_Available.Count;
		}
	}

	// Builds copies until the pool holds nCount, or destroys available copies until it holds no
	// more than nCount (copies lent out are never taken back).
	public void SetCapacity(int nCount)
	{
		Prune();
		while (m_All.Count < nCount)
		{
			if (Create() == null)
			{
				return;
			}
		}
		while (m_All.Count > nCount && m_Available.Count > 0)
		{
			ZPooledGameObject zp = m_Available[m_Available.Count - 1];
			m_Available.RemoveAt(m_Available.Count - 1);
			m_All.Remove(zp);
			Object.Destroy(zp.gameObject);
		}
	}

	public ZPooledGameObject Get()
	{
		ZPooledGameObject zp = Peek();
		if (zp == null)
		{
			return null;
		}
		m_Available.Remove(zp);
		zp.activate();
		return zp;
	}

	// The copy that Get would hand out next, left in the pool.
	public ZPooledGameObject Peek()
	{
		Prune();
		if (m_Available.Count == 0 && Create() == null)
		{
			return null;
		}
		return m_Available.Count > 0 ? m_Available[0] : null;
	}

	// The first copy the pool holds, lent out or not; one is built if it holds none.
	public ZPooledGameObject First()
	{
		Prune();
		if (m_All.Count == 0)
		{
			Create();
		}
		return m_All.Count > 0 ? m_All[0] : null;
	}

	public void AddAvailable(ZPooledGameObject zp)
	{
		if (zp == null || m_Available.Contains(zp))
		{
			return;
		}
		if (!m_All.Contains(zp))
		{
			m_All.Add(zp);
		}
		m_Available.Add(zp);
	}

	public IEnumerator<ZPooledGameObject> GetEnumerator()
	{
		Prune();
		return m_All.GetEnumerator();
	}

	IEnumerator IEnumerable.GetEnumerator()
	{
		return GetEnumerator();
	}

	// Called once for each new copy, before it is parked.
	protected virtual void SetupCreated(ZPooledGameObject pNewlyCreated)
	{
	}

	// Puts a new copy into the pool.
	protected virtual void build(ZPooledGameObject zp)
	{
		zp.deactivate();
	}

	private ZPooledGameObject Create()
	{
		if (m_prefab == null)
		{
			Debug.LogError("ZPool: no prefab");
			return null;
		}
		GameObject go = Object.Instantiate(m_prefab, m_tParent, false);
		ZPooledGameObject zp = go.GetComponent<ZPooledGameObject>();
		if (zp == null)
		{
			Debug.LogError("ZPool: " + m_prefab.name + " has no ZPooledGameObject");
			Object.Destroy(go);
			return null;
		}
		zp.pool = this;
		m_All.Add(zp);
		SetupCreated(zp);
		build(zp);
		// A build that did not park the copy still leaves it available.
		AddAvailable(zp);
		return zp;
	}

	// Copies destroyed from outside are forgotten.
	private void Prune()
	{
		m_All.RemoveAll(zp => zp == null);
		m_Available.RemoveAll(zp => zp == null);
	}
}
