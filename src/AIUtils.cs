using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

// Small helpers for transforms, lists, numbers and resource loading.
public static class AIUtils
{
	//------------------------------------------------------------------------------
	// Transforms and objects

	public static void ResetLocal(this Transform t)
	{
		t.localPosition = Vector3.zero;
		t.localRotation = Quaternion.identity;
		t.localScale = Vector3.one;
	}

	// Depth first through the descendants (not t itself); the first one with the name, or null.
	public static Transform FindChildRecursive(Transform t, string sName)
	{
		for (int i = 0; i < t.childCount; i++)
		{
			Transform child = t.GetChild(i);
			if (child.name == sName)
			{
				return child;
			}
			Transform found = FindChildRecursive(child, sName);
			if (found != null)
			{
				return found;
			}
		}
		return null;
	}

	public static void SetLayerRecursive(GameObject go, int nLayer)
	{
		go.layer = nLayer;
		Transform t = go.transform;
		for (int i = 0; i < t.childCount; i++)
		{
			SetLayerRecursive(t.GetChild(i).gameObject, nLayer);
		}
	}

	public static void destroy(this GameObject go)
	{
		ZDestroy.Destroy(go);
	}

	//------------------------------------------------------------------------------
	// Numbers

	// Inclusive at both ends.
	public static bool InRange(this int n, int nMin, int nMax)
	{
		return n >= nMin && n <= nMax;
	}

	// Where f lies from fStart (0) to fEnd (1), not clamped.
	public static float Ratio(float f, float fStart, float fEnd)
	{
		if (fEnd == fStart)
		{
			return f >= fEnd ? 1f : 0f;
		}
		return (f - fStart) / (fEnd - fStart);
	}

	public static Vector2 Rotate(Vector2 v, float fRadians)
	{
		float fCos = Mathf.Cos(fRadians);
		float fSin = Mathf.Sin(fRadians);
		return new Vector2(v.x * fCos - v.y * fSin, v.x * fSin + v.y * fCos);
	}

	// Normally distributed (Box-Muller), from the engine's random numbers.
	public static float GetGaussianFloat(float fMean, float fStandardDeviation)
	{
		float fU1 = 1f - UnityEngine.Random.value;
		if (fU1 <= 0f)
		{
			fU1 = float.Epsilon;
		}
		float fU2 = UnityEngine.Random.value;
		float fNormal = Mathf.Sqrt(-2f * Mathf.Log(fU1)) * Mathf.Sin(2f * Mathf.PI * fU2);
		return fMean + fStandardDeviation * fNormal;
	}

	//------------------------------------------------------------------------------
	// Lists

	// Fisher-Yates, in place; returns the same list.
	public static IList<T> Shuffle<T>(this IList<T> list)
	{
		for (int i = list.Count - 1; i > 0; i--)
		{
			int j = UnityEngine.Random.Range(0, i + 1);
			T temp = list[i];
			list[i] = list[j];
			list[j] = temp;
		}
		return list;
	}

	public static T Last<T>(List<T> list)
	{
		return list.Count > 0 ? list[list.Count - 1] : default(T);
	}

	public static T PopFirst<T>(List<T> list)
	{
		if (list.Count == 0)
		{
			return default(T);
		}
		T first = list[0];
		list.RemoveAt(0);
		return first;
	}

	public static IEnumerable<T> EndWith<T>(IEnumerable<T> items, T last)
	{
		foreach (T item in items)
		{
			yield return item;
		}
		yield return last;
	}

	public static T RandomElement<T>(List<T> list)
	{
		return list.Count > 0 ? list[UnityEngine.Random.Range(0, list.Count)] : default(T);
	}

	// The entry at the index clamped into the list; 0 for an empty list.
	public static int Clamp(List<int> list, int nIndex)
	{
		if (list == null || list.Count == 0)
		{
			return 0;
		}
		return list[Mathf.Clamp(nIndex, 0, list.Count - 1)];
	}

	public static T[] GetEnumValues<T>()
	{
		return (T[])Enum.GetValues(typeof(T));
	}

	// The animator parameter hash of each name of the enum, indexed by the enum's value.
	public static List<int> ConstructAnimatorParamsLookupFromEnum<E>()
	{
		List<int> lookup = new List<int>();
		foreach (E e in GetEnumValues<E>())
		{
			int nIndex = Convert.ToInt32(e);
			while (lookup.Count <= nIndex)
			{
				lookup.Add(0);
			}
			lookup[nIndex] = Animator.StringToHash(e.ToString());
		}
		return lookup;
	}

	//------------------------------------------------------------------------------
	// Resources

	public static T LoadRes<T>(string sPath) where T : UnityEngine.Object
	{
		return Prefabber.Load<T>(sPath);
	}

	public static ResourceRequest LoadResAsync<T>(string sPath, int nPriority) where T : UnityEngine.Object
	{
		ResourceRequest request = Resources.LoadAsync<T>(sPath);
		request.priority = nPriority;
		return request;
	}

	public static AsyncLoadable LoadResAsync(string sPath, int nPriority)
	{
		ResLoader loader = new ResLoader();
		loader.m_Priority = nPriority;
		loader.LoadAsync(sPath);
		return loader;
	}

	// A resource loaded in the background, or at once from an asset bundle ("@bundle/name").
	private class ResLoader : AsyncLoadable
	{
		private ResourceRequest m_Request;
		private UnityEngine.Object m_Loaded;

		public int m_Priority { get; set; }

		public UnityEngine.Object m_Asset
		{
			get { return m_Request != null ? m_Request.asset : m_Loaded; }
		}

		public bool keepWaiting
		{
			get { return m_Request != null && !m_Request.isDone; }
		}

		public void LoadAsync(string sAssetName)
		{
			m_Request = null;
			m_Loaded = null;
			if (string.IsNullOrEmpty(sAssetName))
			{
				return;
			}
			if (sAssetName[0] == '@')
			{
				m_Loaded = Prefabber.Load<UnityEngine.Object>(sAssetName);
				return;
			}
			m_Request = Resources.LoadAsync<UnityEngine.Object>(sAssetName);
			m_Request.priority = m_Priority;
		}

		public IEnumerator Wait()
		{
			while (keepWaiting)
			{
				yield return null;
			}
		}
	}
}
