// Stands in for the NGUI plug-in: NGUITools, the helpers for children, activation, layers and cameras.
using UnityEngine;

public static class NGUITools
{
	// A copy of prefab placed under parent at its origin with parent's layer; it wakes if parent is active.
	public static GameObject AddChild(GameObject parent, GameObject prefab)
	{
		GameObject go;
		if (parent != null)
		{
			go = Object.Instantiate(prefab, parent.transform, false);
			Transform t = go.transform;
			t.localPosition = Vector3.zero;
			t.localRotation = Quaternion.identity;
			t.localScale = Vector3.one;
			go.layer = parent.layer;
		}
		else
		{
			go = Object.Instantiate(prefab);
		}
		return go;
	}

	// Takes obj off its parent at once, so the parent's children no longer count it, and destroys it.
	public static void Destroy(Object obj)
	{
		GameObject go = obj as GameObject;
		if (go != null)
		{
			go.transform.parent = null;
		}
		if (obj != null)
		{
			Object.Destroy(obj);
		}
	}

	public static void SetActive(GameObject go, bool state)
	{
		if (go != null)
		{
			go.SetActive(state);
		}
	}

	public static bool GetActive(GameObject go)
	{
		return go != null && go.activeInHierarchy;
	}

	public static bool GetActive(Behaviour mb)
	{
		return mb != null && mb.enabled && mb.gameObject.activeInHierarchy;
	}

	// Puts go and everything below it on layer.
	public static void SetLayer(GameObject go, int layer)
	{
		if (go == null)
		{
			return;
		}
		go.layer = layer;
		Transform t = go.transform;
		for (int i = 0; i < t.childCount; i++)
		{
			SetLayer(t.GetChild(i).gameObject, layer);
		}
	}

	// The camera that sees layer: a UI camera first, then the main camera, then any live camera; null when none does.
	public static Camera FindCameraForLayer(int layer)
	{
		int mask = 1 << layer;
		foreach (UICamera uic in UICamera.list)
		{
			Camera c = uic.cachedCamera;
			if (c != null && c.isActiveAndEnabled && (c.cullingMask & mask) != 0)
			{
				return c;
			}
		}
		Camera main = Camera.main;
		if (main != null && (main.cullingMask & mask) != 0)
		{
			return main;
		}
		Camera[] cameras = new Camera[Camera.allCamerasCount];
		int n = Camera.GetAllCameras(cameras);
		for (int i = 0; i < n; i++)
		{
			if ((cameras[i].cullingMask & mask) != 0)
			{
				return cameras[i];
			}
		}
		return null;
	}

	// The first T on go or above it, enabled or not.
	public static T FindInParents<T>(GameObject go) where T : Component
	{
		if (go == null)
		{
			return null;
		}
		for (Transform t = go.transform; t != null; t = t.parent)
		{
			T comp = t.GetComponent<T>();
			if (comp != null)
			{
				return comp;
			}
		}
		return null;
	}
}
