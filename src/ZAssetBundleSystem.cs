using System.Collections.Generic;
using System.IO;
using UnityEngine;

/// <summary>
/// Asset bundles served by the CDN stand-in: each bundle is a folder under
/// Resources/AssetBundles/, and the folders there form the CDN's manifest. A bundle is fetched
/// (downloaded into the device cache, one a frame, highest priority first) once SetFetch asks for
/// it, stays cached across runs, is loaded with SetLoad, and its objects are then had with
/// Get("bundle/object"); Get("bundle") gives the object named like the bundle.
/// </summary>
public static class ZAssetBundleSystem
{
	public const string CDN_FOLDER = "AssetBundles";
	private const string CACHE_FILE = "AssetBundleCache.txt";

	private static HashSet<string> ms_oManifest = null;
	private static HashSet<string> ms_oCached = null;
	private static string ms_sCachePath = null;
	private static HashSet<string> ms_oLoaded = new HashSet<string>();
	private static List<string> ms_oFetchQueue = new List<string>();
	private static Dictionary<string, int> ms_oPriority = new Dictionary<string, int>();
	private static bool ms_bReloading = false;
	private static GameObject ms_oRunner = null;

	/// <summary>
	/// Set when a requested bundle is not on the CDN.
	/// </summary>
	public static bool HasError { get; private set; }

	public static bool HasManifest
	{
		get
		{
			EnsureManifest();
			return ms_oManifest != null;
		}
	}

	public static bool CachingIsReady
	{
		get
		{
			EnsureCache();
			return true;
		}
	}

	/// <summary>
	/// True while the manifest is being read again.
	/// </summary>
	public static bool Reloading
	{
		get { return ms_bReloading; }
	}

	/// <summary>
	/// Reads the CDN's manifest again, between ZAssetBundleManifestUpdateStart and
	/// ZAssetBundleManifestUpdateComplete. Cached bundles no longer on the CDN are dropped.
	/// </summary>
	public static void UpdateManifest()
	{
		ms_bReloading = true;
		ZEventSystem.Raise(new ZAssetBundleManifestUpdateStart());
		ms_oManifest = null;
		EnsureManifest();
		EnsureCache();
		if (ms_oCached.RemoveWhere(s => !ms_oManifest.Contains(s)) > 0)
		{
			SaveCache();
		}
		ms_oLoaded.RemoveWhere(s => !ms_oManifest.Contains(s));
		ms_bReloading = false;
		ZEventSystem.Raise(new ZAssetBundleManifestUpdateComplete());
	}

	/// <summary>
	/// Asks for the bundle to be downloaded (bFetch) or stops asking. A bundle not on the CDN sets
	/// HasError.
	/// </summary>
	public static void SetFetch(string sBundle, bool bFetch = true)
	{
		if (string.IsNullOrEmpty(sBundle))
		{
			return;
		}
		ms_oFetchQueue.Remove(sBundle);
		if (!bFetch || IsCached(sBundle))
		{
			return;
		}
		EnsureManifest();
		if (!ms_oManifest.Contains(sBundle))
		{
			Debug.LogWarning("ZAssetBundleSystem: no bundle \"" + sBundle + "\" on the CDN");
			HasError = true;
			return;
		}
		ms_oFetchQueue.Add(sBundle);
		EnsureRunner();
	}

	public static void SetPriority(string sBundle, int nPriority)
	{
		if (!string.IsNullOrEmpty(sBundle))
		{
			ms_oPriority[sBundle] = nPriority;
		}
	}

	/// <summary>
	/// Loads (bLoad) or unloads the bundle of a bundle name or "bundle/object" path. Loading is
	/// refused, with false, until the bundle is fetched.
	/// </summary>
	public static bool SetLoad(string sName, bool bLoad)
	{
		string sBundle = BundleOf(sName);
		if (sBundle == null)
		{
			return false;
		}
		if (!bLoad)
		{
			ms_oLoaded.Remove(sBundle);
			return true;
		}
		if (!IsFetched(sBundle))
		{
			return false;
		}
		if (ms_oLoaded.Add(sBundle))
		{
			Debug.Log("ZAssetBundleSystem: loaded bundle \"" + sBundle + "\"");
		}
		return true;
	}

	/// <summary>
	/// True once the bundle (of a bundle name or "bundle/object" path) has been downloaded and can
	/// be loaded.
	/// </summary>
	public static bool IsFetched(string sName)
	{
		string sBundle = BundleOf(sName);
		EnsureManifest();
		return sBundle != null && ms_oManifest.Contains(sBundle) && IsCached(sBundle);
	}

	/// <summary>
	/// True when the bundle is in the device cache, from this run or an earlier one.
	/// </summary>
	public static bool IsCached(string sBundle)
	{
		EnsureCache();
		return sBundle != null && ms_oCached.Contains(sBundle);
	}

	public static bool IsLoaded(string sName)
	{
		string sBundle = BundleOf(sName);
		return sBundle != null && ms_oLoaded.Contains(sBundle) && IsCached(sBundle);
	}

	/// <summary>
	/// The object at "bundle/object" (or the bundle's own object for a bare bundle name), null when
	/// the bundle is not loaded. With bLoadIfFetched a fetched bundle is loaded first.
	/// </summary>
	public static Object Get(string sName, bool bLoadIfFetched = true)
	{
		string sBundle = BundleOf(sName);
		if (sBundle == null)
		{
			return null;
		}
		if (!IsLoaded(sBundle) && !(bLoadIfFetched && SetLoad(sBundle, true)))
		{
			return null;
		}
		int nSlash = sName.IndexOf('/');
		string sObject = nSlash < 0 ? sBundle : sName.Substring(nSlash + 1);
		return Resources.Load(CDN_FOLDER + "/" + sBundle + "/" + sObject);
	}

	// Downloads the waiting bundle with the highest priority (the first asked for among equals).
	private static void FetchNext()
	{
		if (ms_oFetchQueue.Count == 0)
		{
			return;
		}
		int nBest = 0;
		for (int i = 1; i < ms_oFetchQueue.Count; i++)
		{
			if (PriorityOf(ms_oFetchQueue[i]) > PriorityOf(ms_oFetchQueue[nBest]))
			{
				nBest = i;
			}
		}
		string sBundle = ms_oFetchQueue[nBest];
		ms_oFetchQueue.RemoveAt(nBest);
		EnsureCache();
		ms_oCached.Add(sBundle);
		SaveCache();
		Debug.Log("ZAssetBundleSystem: fetched bundle \"" + sBundle + "\"");
	}

	private static int PriorityOf(string sBundle)
	{
		int nPriority;
		return ms_oPriority.TryGetValue(sBundle, out nPriority) ? nPriority : 0;
	}

	private static string BundleOf(string sName)
	{
		if (string.IsNullOrEmpty(sName))
		{
			return null;
		}
		// The game's "@bundle/object" paths name the same bundle.
		sName = sName.TrimStart('@');
		int nSlash = sName.IndexOf('/');
		return nSlash < 0 ? sName : sName.Substring(0, nSlash);
	}

	private static void EnsureManifest()
	{
		if (ms_oManifest != null)
		{
			return;
		}
		ms_oManifest = new HashSet<string>();
		string sFolder = Path.Combine(Application.dataPath, "Resources", CDN_FOLDER);
		if (Directory.Exists(sFolder))
		{
			foreach (string sBundle in Directory.GetDirectories(sFolder))
			{
				ms_oManifest.Add(Path.GetFileName(sBundle));
			}
		}
	}

	// The cache belongs to the data folder, so it is read again when the host or a test moves it.
	private static void EnsureCache()
	{
		string sPath = Path.Combine(Application.temporaryCachePath, CACHE_FILE);
		if (ms_oCached != null && sPath == ms_sCachePath)
		{
			return;
		}
		ms_sCachePath = sPath;
		ms_oCached = new HashSet<string>();
		ms_oLoaded.Clear();
		ms_oFetchQueue.Clear();
		HasError = false;
		if (File.Exists(sPath))
		{
			foreach (string sLine in File.ReadAllLines(sPath))
			{
				if (sLine.Length > 0)
				{
					ms_oCached.Add(sLine);
				}
			}
		}
	}

	private static void SaveCache()
	{
		File.WriteAllLines(ms_sCachePath, ms_oCached);
	}

	private static void EnsureRunner()
	{
		if (ms_oRunner == null)
		{
			ms_oRunner = new GameObject("ZAssetBundleSystem");
			Object.DontDestroyOnLoad(ms_oRunner);
			ms_oRunner.AddComponent<Runner>();
		}
	}

	// Downloads one bundle a frame.
	private class Runner : MonoBehaviour
	{
		private void Update()
		{
			FetchNext();
		}
	}
}
