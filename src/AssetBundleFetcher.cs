/*
 * Loads the asset bundles listed, comma-separated, under the "AssetBundleFetcher" key of the
 * special configuration, keeping all state in static fields shared by every instance. UpdateLoads
 * rereads that list on the first Update, after a config update or after a manifest update, queues
 * the previous bundles for unload and registers CheckAssetBundles with ZProcessor. Once caching is
 * ready that check requests loads for cached bundles and fetches for the rest, then unregisters
 * itself. Update asks for a game reload when every fetched bundle is cached, and IsDone reports
 * when requested loads have finished.
 */
using System.Collections;
using System.Collections.Generic;


using UnityEngine;




public class AssetBundleFetcher : MonoBehaviour
{
    public List<string> m_Themes;
    public string m_GemTexturePath;

    /// <summary>
    /// Bundle list from the special config; it keeps its previous value when the config lacks the
    /// key.
    /// </summary>
    private static string ms_sAssetBundles = null;
    private static string[] ms_aAssetBundles = null;
    /// <summary>
    /// Bundles whose load was requested but not yet seen loaded; null until UpdateLoads first runs,
    /// which IsDone reports as not done.
    /// </summary>
    private static ArrayList ms_oLoadingABs = null;
    /// <summary>
    /// Bundles of the previous list; CheckAssetBundles removes names still listed, and
    /// UnloadOldAssetBundles releases the rest.
    /// </summary>
    private static ArrayList ms_aAssetBundlesToUnload = new ArrayList();

    private static ArrayList ms_aAssetBundlesToFetch = new ArrayList();

    private static bool ms_bDone = false;
    public static bool IsDone()
    {
        if (ms_oLoadingABs == null)
        {
            return false;
        }

        if (ms_bDone)
        {
            ms_oLoadingABs.Clear();
            return true;
        }

        // Offline with a bundle system error, waiting cannot succeed, so loading is reported
        // finished.
        if (!dravalinUtils.IsOnline && ZAssetBundleSystem.HasError)
        {
            ms_oLoadingABs.Clear();
            return true;
        }

        // Entries leave from the front only while loaded, so a call returns false at the first
        // bundle still loading and the next call resumes there.
        while (ms_oLoadingABs.Count > 0)
        {
            string sfName = (string)ms_oLoadingABs[0];
            if (ZAssetBundleSystem.IsLoaded(sfName))
            {
                ms_oLoadingABs.RemoveAt(0);
            }
            else
            {
                return false;
            }
        }

        ms_bDone = true;
        return true;
    }

    public static Object LoadAsset(string sAsset, string sDefault = null)
    {
        Object oAsset = null;

        // A leading '@' names an asset-bundle asset, so "@gems" looks up "gems" in the bundle
        // system; any other name is a Resources path.
        if (sAsset[0] == '@')
        {
            oAsset = ZAssetBundleSystem.Get(sAsset.Substring(1));
        }
        else
        {
            oAsset = (GameObject)Resources.Load(sAsset);
        }

        if (oAsset == null && sDefault != null)
        {
            oAsset = (GameObject)Resources.Load(sDefault);
        }

        return (oAsset);
    }

    /// <summary>
    /// True while CheckAssetBundles is registered, letting enable and disable re-register or
    /// unregister it.
    /// </summary>
    private static bool ms_bProcessing = false;
    private void Awake()
    {
        ms_bProcessing = false;
    }
    private void OnEnable()
    {
        ZEventSystem.AddListener<GameConfigUpdatedEvent>(AfterConfigLoad);
        ZEventSystem.AddListener<ZAssetBundleManifestUpdateComplete>(AfterManifestUpdateComplete);

        if (ms_bProcessing)
        {
            ZProcessor.Register(CheckAssetBundles);
        }
    }
    private void OnDisable()
    {
        ZEventSystem.RemoveListener<GameConfigUpdatedEvent>(AfterConfigLoad);
        ZEventSystem.RemoveListener<ZAssetBundleManifestUpdateComplete>(AfterManifestUpdateComplete);

        if (ms_bProcessing)
        {
            ZProcessor.Unregister(CheckAssetBundles);
        }
    }

    public void Update()
    {
        // Reload only when something was fetched and every fetched bundle now reports cached; the
        // loop stops at the first that does not.
        bool reload = ms_aAssetBundlesToFetch.Count > 0;
        for (int i = 0; i < ms_aAssetBundlesToFetch.Count && reload == true; i++)
        {
            string assetBundleName = ms_aAssetBundlesToFetch[i] as string;
            reload &= ZAssetBundleSystem.IsCached(assetBundleName);
        }

        // Clearing the fetch list makes this fire once; the config is then reread and the game is
        // asked to reload.
        if (reload)
        {
            ms_aAssetBundlesToFetch.Clear();

            UpdateLoads();

            Game.Get.ReloadRequested = true;
        }

        // True only before UpdateLoads has ever run, since it creates the loading list, so the
        // first Update starts loading.
        if (!ms_bDone && ms_oLoadingABs == null)
        {
            // spin until complete...
            UpdateLoads();
        }
    }

    public static void UnloadOldAssetBundles()
    {
        for (int i = 0; i < ms_aAssetBundlesToUnload.Count; i++)
        {
            string assetBundleName = ms_aAssetBundlesToUnload[i] as string;
            ZAssetBundleSystem.SetLoad(assetBundleName, false);
            ZAssetBundleSystem.SetFetch(assetBundleName, false);
        }
        ms_aAssetBundlesToUnload.Clear();
    }

    private void UpdateLoads()
    {
        if (ms_oLoadingABs == null)
        {
            ms_oLoadingABs = new ArrayList();
        }

        ms_bDone = false;

        // Every bundle of the current list is queued for unload before the config is reread;
        // CheckAssetBundles takes back those still listed.
        ms_aAssetBundles = string.IsNullOrEmpty(ms_sAssetBundles) ? null : ms_sAssetBundles.Split(new char[] { ',' }, System.StringSplitOptions.RemoveEmptyEntries);
        if (ms_aAssetBundles != null)
        {
            for (int i = 0; i < ms_aAssetBundles.Length; i++)
            {
                string assetBundleName = ms_aAssetBundles[i];

                // add stuff to disable... later when we're done...
                ms_aAssetBundlesToUnload.Add(assetBundleName);
            }
        }

        ms_oLoadingABs.Clear();

        string specialConfigStr = SpecialConfig.SpecialConfigStr;
        if (!string.IsNullOrEmpty(TestSetup.get.m_SpecialConfiguration))
        {
            specialConfigStr = TestSetup.get.m_SpecialConfiguration;
        }
        // A config that fails to decode acts as an empty table and leaves ms_sAssetBundles
        // unchanged.
        Hashtable result = ZMiniJSON.Decode(specialConfigStr, ZMiniJSON.EJSONNumberDecoding.eDecodeAsDouble) as Hashtable;
        if (result == null)
        {
            result = new Hashtable();
        }

        if (specialConfigStr != null && result.ContainsKey("AssetBundleFetcher"))
        {
            ms_sAssetBundles = (string)result["AssetBundleFetcher"];
        }

        if (string.IsNullOrEmpty(ms_sAssetBundles))
        {
            ms_bDone = true;
            SpecialConfig.Setup(this);
        }
        else
        {
            ms_bProcessing = true;
            ZProcessor.Register(CheckAssetBundles);
        }
    }

    private static void CheckAssetBundles()
    {
        bool didReload = true;
        // Until caching is ready the method returns without unregistering, so ZProcessor calls it
        // again.
        if (ZAssetBundleSystem.CachingIsReady)
        {
            if (!string.IsNullOrEmpty(ms_sAssetBundles))
            {
                ms_aAssetBundles = ms_sAssetBundles.Split(new char[] { ',' }, System.StringSplitOptions.RemoveEmptyEntries);
                for (int i = 0; i < ms_aAssetBundles.Length; i++)
                {
                    string assetBundleName = ms_aAssetBundles[i];

                    if (ZAssetBundleSystem.IsCached(assetBundleName))
                    {
                        if (ZAssetBundleSystem.SetLoad(assetBundleName, true))
                        {
                            ms_oLoadingABs.Add(assetBundleName);
                        }
                    }
                    else
                    {
                        ZAssetBundleSystem.SetFetch(assetBundleName, true);
                        ms_aAssetBundlesToFetch.Add(assetBundleName);
                        didReload = false;
                    }

                    if (ZAssetBundleSystem.SetLoad(assetBundleName, true))
                    {
                        ms_oLoadingABs.Add(assetBundleName);
                    }

                    ms_aAssetBundlesToUnload.Remove(assetBundleName);
                }

                // Setup runs here when every listed bundle was cached and again below when no load
                // is pending, so both holding runs it twice.
                if (didReload)
                {
                    SpecialConfig.Setup();
                }

                if (ms_oLoadingABs.Count == 0)
                {
                    ms_bDone = true;
                    SpecialConfig.Setup();
                }

                ms_aAssetBundles = null;
            }
            else
            {
                ms_bDone = true;
                SpecialConfig.Setup();
            }

            ms_aAssetBundles = null;

            ms_bProcessing = false;
            ZProcessor.Unregister(CheckAssetBundles);
        }
    }

    private void AfterManifestUpdateComplete(ZAssetBundleManifestUpdateComplete e)
    {
        // Bundles dropped from the list are released before the new list is loaded.
        UnloadOldAssetBundles();

        UpdateLoads();
    }

    private void AfterConfigLoad(GameConfigUpdatedEvent e)
    {
        UpdateLoads();
    }
}
