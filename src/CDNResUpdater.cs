/*
 * Fetches a fixed set of asset bundles, loads one named resource from each, and calls Import on
 * each one that is a CDNImportable. A coroutine started from Start does the work frame by frame,
 * moving each entry from a fetching list to a loading list and then out. Manifest update events
 * stop the coroutine when an update begins and start a fresh pass when it ends, and that pass
 * requests every bundle again.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class CDNResUpdater : MonoBehaviour
{
    private Coroutine m_UpdateRoutine;

    private ZEventBank m_EventBank;
    
    /// <summary>
    /// Each row holds a config key naming the bundle, a bundle name passed to Config.getValue with
    /// that key, a resource name inside the bundle, and the fetch priority given to
    /// ZAssetBundleSystem.
    /// </summary>
    private object[,] m_ResToUpdate = new object[,]
    {
        {"CharactersAssetBundle", "characters", "CharacterRes", 0},
        {"PostGameAnimsAssetBundle", "postgameanims", "PostGameAnims", -10},
        {"LoadingHintResAssetBundle", "loadinghints", "LoadingHintRes", 0},
        {"BoardEntryAssetBundle", "boardentries", "BoardEntryLookup", -10},
        {"StandaloneShareResBundle", "share", "StandaloneShareRes", 0},
        {"CutsceneAssetBundle", "cutscene", "LevelCutscenes", 0},
        {"UIOverridesBundle", "UIOverrides", "UIOverrides", 0}
    };

    private void Start()
    {
        // The manifest update at the game's start may have begun the scan already.
        m_UpdateRoutine = m_UpdateRoutine ?? StartCoroutine(crCheckForUpdates());
    }

    private void OnEnable()
    {
        // All listeners are kept in one bank, so OnDisable can remove them together.
        m_EventBank = new ZEventBank(new ZEventBank.ListenerSet[]
        {
            ZEventBank.Listener<ZAssetBundleManifestUpdateStart>(OnZAssetBundleManifestUpdateStart),
            ZEventBank.Listener<ZAssetBundleManifestUpdateComplete>(OnZAssetBundleManifestUpdateComplete)
        });
    }

    private void OnDisable()
    {
        m_EventBank.RemoveAll();
    }

    private void OnZAssetBundleManifestUpdateStart(ZAssetBundleManifestUpdateStart e)
    {
        // Halts the current pass while the manifest changes. The completion handler then starts a
        // new pass from the first row.
        StopCoroutine(m_UpdateRoutine);
    }

    private void OnZAssetBundleManifestUpdateComplete(ZAssetBundleManifestUpdateComplete e)
    {
        m_UpdateRoutine = StartCoroutine(crCheckForUpdates());
    }

    private string GetAssetBundle(int i)
    {
        return Config.getValue<string>(m_ResToUpdate[i, 0] as string, m_ResToUpdate[i, 1] as string);
    }

    private string GetResPath(int i)
    {
        // If Config returns the value given with the key, row 0 resolves to
        // "characters/CharacterRes".
        return GetAssetBundle(i) + "/" + m_ResToUpdate[i, 2];
    }

    private int GetPriority(int i)
    {
        return (int) m_ResToUpdate[i, 3];
    }

    private IEnumerator crCheckForUpdates()
    {
        List<int> fetching = new List<int>();
        List<int> loading = new List<int>();

        // Every row is marked for fetch with its priority up front, before any polling begins.
        for (int i = 0; i < m_ResToUpdate.GetLength(0); i++)
        {
            fetching.Add(i);
            ZAssetBundleSystem.SetFetch(GetAssetBundle(i), true);
            ZAssetBundleSystem.SetPriority(GetAssetBundle(i), GetPriority(i));
        }

        while (fetching.Count > 0 || loading.Count > 0)
        {
            for (int i = 0; i < fetching.Count; i++)
            {
                if (ZAssetBundleSystem.IsFetched(GetAssetBundle(fetching[i])))
                {
                    int fetched = fetching[i];

                    // An entry moves to loading only when SetLoad accepts the request. Otherwise
                    // it stays in fetching and is retried next frame. The i-- keeps the loop from
                    // skipping the entry that shifts into the removed slot.
                    if (ZAssetBundleSystem.SetLoad(GetResPath(fetched), true))
                    {
                        fetching.RemoveAt(i);
                        i--;

                        loading.Add(fetched);
                    }
                }
            }

            for (int i = 0; i < loading.Count; i++)
            {
                if (ZAssetBundleSystem.IsLoaded(GetResPath(loading[i])))
                {
                    int loaded = loading[i];
                    
                    // A loaded resource that is not a CDNImportable has its load requested again
                    // and stays in the list, so the loop only ends once every entry has been
                    // imported.
                    // A loaded bundle that holds no such resource has nothing to import.
                    Object obj = ZAssetBundleSystem.Get(GetResPath(loaded), false);
                    var res = obj as CDNImportable;
                    if (res != null || obj == null)
                    {
                        loading.RemoveAt(i);
                        i--;
                        
                        if (res != null) res.Import();
                    }
                    else
                    {
                        ZAssetBundleSystem.SetLoad(GetResPath(loaded), true);
                    }
                }
            }

            // Polls once per frame until both lists are empty.
            yield return null;
        }
    }
}
