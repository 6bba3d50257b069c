using UnityEngine;

// An object that a ZPool builds and lends out. activate runs when the pool hands it out and
// deactivate gives it back: the object is parked under the pool's parent (hidden off screen or
// switched off, as the pool says) and becomes available again.
public class ZPooledGameObject : MonoBehaviour
{
	public ZPool pool { get; set; }

	public bool pooledObjectActive { get; set; }

	public virtual void activate()
	{
		if (!gameObject.activeSelf)
		{
			gameObject.SetActive(true);
		}
		pooledObjectActive = true;
	}

	public virtual void deactivate()
	{
		if (pool != null)
		{
			transform.SetParent(pool.m_tParent, false);
			if (pool.m_bHideOffScreen)
			{
				transform.localPosition = ZPool.OFF_SCREEN;
			}
			else
			{
				gameObject.SetActive(false);
			}
			pool.AddAvailable(this);
		}
		pooledObjectActive = false;
	}
}
