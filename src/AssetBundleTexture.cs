/*
 * Loads a texture from an asset bundle and makes it the material's main texture, skipping this on
 * low-memory or low-performance devices unless allowed. The coroutine waits for a manifest with no
 * reload in progress, requests the bundle, waits until it is loaded, applies the texture and then
 * turns load and fetch off again.
 */
using System;
using System.Collections;
using System.Collections.Generic;


using UnityEngine;

public class AssetBundleTexture : MonoBehaviour
{
    public Material m_Material = null;
    [ZAssetBundle(typeof(Texture2D))]
    public string m_AssetBundleName = null;
    public bool m_UseOnLowMemoryDevices = false;

    private void Awake()
    {
        if (zApplication.isLowMemoryDevice || zApplication.IsLowPerformance)
        {
            if (!this.m_UseOnLowMemoryDevices)
            {
                return;
            }
        }

        if (m_Material != null && m_AssetBundleName != null)
        {
            StartCoroutine(Run());
        }
    }

    private IEnumerator Run()
    {
        while (!ZAssetBundleSystem.HasManifest || ZAssetBundleSystem.Reloading)
        {
            yield return null;
        }

        ZAssetBundleSystem.SetLoad(m_AssetBundleName, true);

        while (!ZAssetBundleSystem.IsLoaded(m_AssetBundleName))
        {
            yield return null;
        }

        if (string.IsNullOrEmpty(m_AssetBundleName))
        {
            yield break;
        }

        UnityEngine.Object oAsset = ZAssetBundleSystem.Get(m_AssetBundleName);
        // Anything other than a Texture2D leaves the material unchanged.
        if (oAsset != null && oAsset is Texture2D)
        {
            m_Material.mainTexture = (Texture2D)oAsset;
        }

        ZAssetBundleSystem.SetLoad(m_AssetBundleName, false);
        ZAssetBundleSystem.SetFetch(m_AssetBundleName, false);
        yield break;
    }
}
