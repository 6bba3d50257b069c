using UnityEngine;

// A data asset of which the game keeps one loaded copy, T.instance, loaded by name on first use
// (a Resources path or "@bundle/path"). With bInstantiate the loaded copy is a clone, so changes
// made at run time never reach the asset itself. A resource that also implements LoadSave is
// told to Load after it is loaded and to Save before its cache is cleared.
public class SimpleRes<T> : ScriptableObject where T : SimpleRes<T>
{
	public interface LoadSave
	{
		void Load();
		void Save();
	}

	private static T ms_Instance;
	private static bool ms_bInstantiated;

	public static T instance
	{
		get { return ms_Instance; }
	}

	public static void LoadInstance(string sPath, bool bInstantiate = false)
	{
		if (ms_Instance != null)
		{
			return;
		}
		T res = Prefabber.Load<T>(sPath);
		if (res == null)
		{
			Debug.LogWarning("SimpleRes<" + typeof(T).Name + ">: can't load " + sPath);
			return;
		}
		if (bInstantiate)
		{
			res = Instantiate(res);
		}
		// Set before Load, so Load may already use the instance.
		ms_Instance = res;
		ms_bInstantiated = bInstantiate;
		LoadSave loadSave = res as LoadSave;
		if (loadSave != null)
		{
			loadSave.Load();
		}
	}

	// Forgets the loaded copy, so the next LoadInstance loads it afresh; bUnload also frees it.
	public static void ClearCache(bool bUnload)
	{
		T res = ms_Instance;
		ms_Instance = null;
		if (res == null)
		{
			return;
		}
		LoadSave loadSave = res as LoadSave;
		if (loadSave != null)
		{
			loadSave.Save();
		}
		if (bUnload)
		{
			if (ms_bInstantiated)
			{
				Destroy(res);
			}
			else
			{
				Resources.UnloadAsset(res);
			}
		}
	}
}
