/*
 * Serializable configuration listing asset-bundle replacements for seasonal content. It has fixed
 * slots for the screen wipe, the main menu and its last frame, and the open and closed gift boxes.
 * It also has keyed tables that map names, resource prefab paths and gem keys to bundle object
 * definitions. It holds data only; matching is done by whatever reads it.
 */
using System;
using UnityEngine;

public class SeasonalContentBuilder : MonoBehaviour
{
    [Serializable]
    public class ResourceDictionaryEntry
    {
        /// <summary>
        /// The Resource attribute marks this key as a GameObject resource path, unlike the plain
        /// string key of the named entries.
        /// </summary>
        [Resource(typeof(GameObject))]
        public string Key;

        public ZAssetBundleObjectDefinition Value;
    }

    [Serializable]
    public class ResourceDictionaryStringEntry
    {
        public string Key;
        public ZAssetBundleObjectDefinition Value;
    }

    [Serializable]
    public class GemReplacementEntry
    {
        /// <summary>
        /// Each gem key carries both a texture and a sprite object definition.
        /// </summary>
        public string Key;
        public ZAssetBundleObjectDefinition Texture;
        public ZAssetBundleObjectDefinition SpriteObject;
    }

    public ZAssetBundleObjectDefinition ScreenWipe;
    public ZAssetBundleObjectDefinition MainMenu;
    public ZAssetBundleObjectDefinition MainMenuLastFrame;
    public ZAssetBundleObjectDefinition GiftBox_Closed;
    public ZAssetBundleObjectDefinition GiftBox_Open;

    [Tooltip("Items to be matched against the SeasonalContentPrefabber")]
    public ResourceDictionaryStringEntry[] SeasonalContentNamedReplacements;

    [Tooltip("Items to be matched against loaded resource prefabs")]
    public ResourceDictionaryEntry[] PrefabReplacements;

    public GemReplacementEntry[] GemReplacements;
}
