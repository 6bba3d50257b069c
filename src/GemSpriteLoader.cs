/*
 * On Awake, swaps the sprite of each SpriteRenderer under this object for the one SpecialConfig
 * maps its sprite name to. The current sprite is kept when no replacement loads. Because of
 * ExecuteInEditMode, this also runs in the editor.
 */
using UnityEngine;

[ExecuteInEditMode]
public class GemSpriteLoader : MonoBehaviour
{
    void Awake()
    {
        SpriteRenderer[] allRenderers = GetComponentsInChildren<SpriteRenderer>();
        if (allRenderers != null)
        {
            foreach (SpriteRenderer renderer in allRenderers)
            {
                renderer.sprite = GetSprite(SpecialConfig.GetGemSprite(renderer.sprite.name)) ?? renderer.sprite;
            }
        }
    }

    public static Sprite GetSprite(string spritePrefab)
    {
        if (!string.IsNullOrEmpty(spritePrefab))
        {
            GameObject asLoad = null;
            // A leading '@' names an asset-bundle entry, which is looked up without the '@'; any
            // other string is a Resources path.
            if (spritePrefab[0] == '@')
            {
                asLoad = (GameObject)ZAssetBundleSystem.Get(spritePrefab.Substring(1));
            }
            else
            {
                asLoad = Resources.Load(spritePrefab) as GameObject;
            }

            if (asLoad != null)
            {
                // The sprite comes from the first SpriteRenderer in the loaded prefab or its
                // children; the result is null if there is none.
                SpriteRenderer sprRenderer = asLoad.GetComponentInChildren<SpriteRenderer>();

                if (sprRenderer != null)
                {
                    return sprRenderer.sprite;
                }
            }
        }

        return null;
    }
}
