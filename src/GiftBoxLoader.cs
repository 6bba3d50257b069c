/*
 * Loads the texture for a gift box material and releases it on destroy. Start cuts a state suffix
 * from the material name. The texture is then loaded from the SpecialConfig gift box path, else
 * the alt-map path, else DEFAULT_PATH, with the suffix appended.
 */
using UnityEngine;

[ExecuteInEditMode]
public class GiftBoxLoader: MonoBehaviour
{
    public static readonly string DEFAULT_PATH = "Props/chest_gold";

	public Material		    m_Material;
	
    private string          m_sState;

    void Start()
    {
        if (m_Material != null)
        {
            m_sState = GetStateFromMaterialName();
            ManagedMaterial.Load(m_Material, LoadTexture);
        }
    }
    void OnDestroy()
    {
        // m_sState is set only when loading ran, so it marks that an unload is owed.
        if (m_Material != null && m_sState != null)
        {
            ManagedMaterial.Unload(m_Material, ManagedTexture.Free);
            m_sState = null;
        }
    }

    Texture LoadTexture()
    {
        string sAltMap = AltMapStyle.GetAltMapPath(DEFAULT_PATH);
        if (string.IsNullOrEmpty(sAltMap))
        {
            sAltMap = DEFAULT_PATH;
        }

        string sGiftBox = SpecialConfig.GiftBox;
        if (string.IsNullOrEmpty(sGiftBox))
        {
            sGiftBox = sAltMap;
        }

        // If the configured gift box texture is missing, the alt-map path with the same suffix is
        // tried.
        Texture tex = ManagedTexture.Load(sGiftBox + this.m_sState);
        if (tex == null)
        {
            tex = ManagedTexture.Load(sAltMap + this.m_sState);
        }

        return tex;
    }
    string GetStateFromMaterialName()
    {
        string sMaterialName = m_Material.name;
        int nUnderscorePos = sMaterialName.LastIndexOf('_');
        // Keeps the last underscore and what follows it, so "box_open" yields "_open" and the
        // suffix already carries its separator.
        return sMaterialName.Substring(nUnderscorePos);
    }
}
