using UnityEngine;

// Loads assets by name and builds prefabs. A name starting with '@' is "@bundle/path/in/bundle",
// loaded from the asset bundle system; any other name is a Resources path.
public static class Prefabber
{
	//------------------------------------------------------------------------------
	// Building

	public static GameObject Build(GameObject prefab, Transform tParent)
	{
		return Build(prefab, tParent, true, true);
	}

	public static GameObject Build(GameObject prefab, Transform tParent, bool bAttach)
	{
		return Build(prefab, tParent, bAttach, true);
	}

	// Builds a copy of the prefab. With bAttach it becomes a child of tParent keeping the prefab's
	// local position, rotation and scale; without, it stays at the top of the scene, placed at
	// tParent's position and rotation (so it outlives tParent). bUseParentLayer gives the whole copy
	// tParent's layer, so the camera that draws tParent draws it too. A null prefab builds nothing.
	public static GameObject Build(GameObject prefab, Transform tParent, bool bAttach, bool bUseParentLayer)
	{
		if (prefab == null)
		{
			Debug.LogWarning("Prefabber.Build: no prefab" + (tParent != null ? " for " + tParent.name : ""));
			return null;
		}
		GameObject go;
		if (tParent == null)
		{
			go = Object.Instantiate(prefab);
		}
		else if (bAttach)
		{
			go = Object.Instantiate(prefab, tParent, false);
		}
		else
		{
			go = Object.Instantiate(prefab, tParent.position, tParent.rotation * prefab.transform.localRotation);
		}
		if (tParent != null && bUseParentLayer)
		{
			AIUtils.SetLayerRecursive(go, tParent.gameObject.layer);
		}
		return go;
	}

	//------------------------------------------------------------------------------
	// Loading

	public static T Load<T>(string sName) where T : Object
	{
		return Load(sName) as T;
	}

	public static GameObject LoadGameObject(string sName)
	{
		return Load(sName) as GameObject;
	}

	public static GameObject LoadGameObject(ZAssetBundleObjectDefinition definition)
	{
		if (definition == null || string.IsNullOrEmpty(definition.m_AssetBundle) || string.IsNullOrEmpty(definition.m_AssetBundleObject))
		{
			return null;
		}
		return LoadGameObject("@" + definition.m_AssetBundle + "/" + definition.m_AssetBundleObject);
	}

	public static TextAsset LoadTextFile(string sName)
	{
		return Load(sName) as TextAsset;
	}

	// True when the asset can be loaded now: a Resources asset that exists, or a bundle asset whose
	// bundle has been fetched. An empty name counts as available only with bEmptyIsAvailable.
	public static bool IsAssetAvailable(string sName, bool bEmptyIsAvailable = false)
	{
		if (string.IsNullOrEmpty(sName))
		{
			return bEmptyIsAvailable;
		}
		if (sName[0] == '@')
		{
			return ZAssetBundleSystem.IsFetched(GetBundleName(sName));
		}
		return Resources.Load(sName) != null;
	}

	private static Object Load(string sName)
	{
		if (string.IsNullOrEmpty(sName))
		{
			return null;
		}
		if (sName[0] == '@')
		{
			return ZAssetBundleSystem.Get(sName.Substring(1));
		}
		return Resources.Load(sName);
	}

	// "@bundle/path" gives "bundle".
	private static string GetBundleName(string sName)
	{
		int nSlash = sName.IndexOf('/');
		return nSlash < 0 ? sName.Substring(1) : sName.Substring(1, nSlash - 1);
	}
}
