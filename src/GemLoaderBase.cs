/*
 * Base for gem loaders. Subclasses pass materials to AddMaterial, which records each one and hands
 * ManagedMaterial the LoadTexture callback. OnDestroy unloads every recorded material.
 */
using UnityEngine;
using System.Collections.Generic;

[ExecuteInEditMode]
public abstract class GemLoaderBase : MonoBehaviour 
{
    public string m_AssetName;

    private bool                        m_bLoaded;
    private List<Material>              m_pMatUsedList = new List<Material>();

    protected void AddMaterial(Material pMaterial)
    {
        m_pMatUsedList.Add(pMaterial);

        ManagedMaterial.Load(pMaterial, LoadTexture);
    }

    Texture LoadTexture()
    {
        // The texture path is looked up in SpecialConfig by m_AssetName.
        string sPath = SpecialConfig.GetGemAsset(m_AssetName);
        Texture tex = ManagedTexture.Load(sPath);

        return tex;
    }

    void OnDestroy()
    {
        // Uses the same m_AssetName check as the subclasses' Awake, so unloading happens under the
        // same condition as loading.
        if (m_AssetName != null)
        {
            foreach(Material pMaterial in m_pMatUsedList)
            {
                ManagedMaterial.Unload(pMaterial, ManagedTexture.Free);
            }
        }
    }
}
