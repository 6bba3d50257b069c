/*
 * Holds one collection's reward settings and copies them to and from a Hashtable of JSON values,
 * with ToJSON writing the same keys that FromJSON reads. The runtime tier progress is not part of
 * either copy.
 */
using UnityEngine;
using System.Collections;

[System.Serializable]
public class CustomCollectionInfo
{
    /// <summary>
    /// Saved tables store these members as ints (NewLevelsOnly 0, AnyLevelOnce 1, AnyLevelAlways
    /// 2), so reordering them changes what stored data means.
    /// </summary>
    public enum CollectionLevelRewardType
    {
        NewLevelsOnly,
        AnyLevelOnce,
        AnyLevelAlways
    }

    public CollectionLevelRewardType levelRewardType = CollectionLevelRewardType.NewLevelsOnly;
    public int requiredCollectibleAmount;
    public string customRewardID;
    public string dropDataID;
    public string incompleteMapNodePrefab;
    public string incompleteUIIconPrefab;
    /// <summary>
    /// Skipped by Unity serialization and by both JSON methods, so it has to be set at runtime.
    /// </summary>
    [System.NonSerialized]
    public CollectionTierProgress collectionTierProgress;

    public void FromJSON(Hashtable table)
    {
        // Starts at 0, NewLevelsOnly, which is what gets cast below unless TryGetInt writes
        // another value.
        int levelRewardTypeIndex = 0;

        JSONHelper.TryGetInt(table, "collectibleRewardType", ref levelRewardTypeIndex);
        levelRewardType = (CollectionLevelRewardType)levelRewardTypeIndex;

        JSONHelper.TryGetInt(table, "requiredCollectibleAmount", ref requiredCollectibleAmount);
        JSONHelper.TryGetString(table, "customRewardID", ref customRewardID);
        JSONHelper.TryGetString(table, "dropDataID", ref dropDataID);
        JSONHelper.TryGetString(table, "incompleteMapNodePrefab", ref incompleteMapNodePrefab);
        JSONHelper.TryGetString(table, "incompleteUIIconPrefab", ref incompleteUIIconPrefab);
    }

    public void ToJSON(Hashtable table)
    {
        // The key name differs from the field name but matches the one FromJSON reads.
        table["collectibleRewardType"] = (int) levelRewardType;
        table["requiredCollectibleAmount"] = requiredCollectibleAmount;
        table["customRewardID"] = customRewardID;
        table["dropDataID"] = dropDataID;
        table["incompleteMapNodePrefab"] = incompleteMapNodePrefab;
        table["incompleteUIIconPrefab"] = incompleteUIIconPrefab;
    }
}
