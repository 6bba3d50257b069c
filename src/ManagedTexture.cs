/*
 * Shares textures loaded from Resources by name, counting users so the asset is unloaded when the
 * last one frees it. Load registers each new texture in three ZStaticLists collections, keyed by
 * name and by texture; Free maps the texture back to its name, decrements the count and clears all
 * three entries at zero. Names starting with '@' bypass counting and come from ZAssetBundleSystem.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class ManagedTexture
{
    public Texture Texture { get; set; }
    public int UsageCount { get; set; }

	public static Texture Load( string sName )
	{
		if (string.IsNullOrEmpty(sName))
		{
			return null;
		}

        Texture t = null;

        if (sName[0] == '@')
            t = ZAssetBundleSystem.Get(sName.Substring(1), false) as Texture; // AssetBundle textures!
        else
        {
    		if (ZStaticLists.instance.ms_oManagedTextures.ContainsKey(sName))
    		{
    			ManagedTexture texture = (ManagedTexture)ZStaticLists.instance.ms_oManagedTextures[sName];
    			++texture.UsageCount;
                t = texture.Texture;
    		}
    		else
    		{
    			t = Resources.Load(sName) as Texture;

                // A failed load is not recorded, so later calls for the same name retry it.
                if (t != null)
                {
                	ManagedTexture texture = new ManagedTexture();
                    texture.Texture = t;
    		        texture.UsageCount = 1;
                    ZStaticLists.instance.ms_oManagedTextures.Add(sName, texture);
                    ZStaticLists.instance.ms_oManagedTextureToName.Add(t, sName);
                    ZStaticLists.instance.ms_oManagedTexturesList.Add(t);
                }
            }
		}
        return t;
	}

	// This frees up a managed texture (if it is managed). The tex object
	// must be the same as the one returned from the "Load" function
	public static void Free (Texture oTex)
	{		
		// Asset-bundle textures were never registered, so Free ignores them.
		if (oTex != null && ZStaticLists.instance.ms_oManagedTextureToName.Contains(oTex))
		{
			string sName = (string)ZStaticLists.instance.ms_oManagedTextureToName[oTex];
			
			if (ZStaticLists.instance.ms_oManagedTextures.ContainsKey(sName))
			{
				ManagedTexture texture = (ManagedTexture)ZStaticLists.instance.ms_oManagedTextures[sName];
				--texture.UsageCount;

				// Two Loads of one name give count 2; the first Free leaves 1, the second unloads.
				if (texture.UsageCount == 0)
				{
					texture.Texture = null;
					ZStaticLists.instance.ms_oManagedTextures.Remove(sName);
					ZStaticLists.instance.ms_oManagedTextureToName.Remove(oTex);
					ZStaticLists.instance.ms_oManagedTexturesList.Remove(oTex);
					Resources.UnloadAsset(oTex);
				}
			}
		}
	}
}
