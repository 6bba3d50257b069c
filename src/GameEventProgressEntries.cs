/*
 * Holds a player's progress records for a game event and moves them to and from JSON-style
 * Hashtables. The tier, level and reward records each offer ToJSON, FromJSON and Merge. Merging
 * only ever increases progress: it keeps the larger item count, the union of completed levels, and
 * a reward once it is collected. Friend progress is only read from JSON. Its list of friend level
 * entries is rebuilt from a FriendLevelProgress array, and each entry creates a user from its
 * FacebookId.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

[System.Serializable]
public class CollectionTierProgress
{
    public int itemsCollected;
    
    public void ToJSON( Hashtable table )
    {
        table[ "itemsCollected" ] = itemsCollected;
    }
    
    public void FromJSON( Hashtable table )
    {
        JSONHelper.TryGetInt( table, "itemsCollected", ref itemsCollected );
    }
    
    public void Merge( CollectionTierProgress cProgress )
    {
        // Keeps the larger count, so merging 3 with 5 gives 5 whichever side holds it, and
        // progress never drops.
        itemsCollected = Mathf.Max( itemsCollected, cProgress.itemsCollected ); 
    }
}

[System.Serializable]
public class CollectionLevelProgress
{
    public HashSet<int> completedLevelSet = new HashSet<int>();
    
    public bool HasCompletedLevel(int levelIndex)
    {
        return completedLevelSet.Contains(levelIndex);
    }
    
    public void MarkCompletedLevel(int levelIndex)
    {
        completedLevelSet.Add(levelIndex);
    }

    public void ToJSON( Hashtable table )
    {
        ArrayList completedArray = new ArrayList();
        table[ "completedLevels" ] = completedArray;
        foreach(int completedLevel in completedLevelSet)
        {  
            completedArray.Add(completedLevel);
        }
    }
    
    public void FromJSON( Hashtable table )
    {
        // Clearing first makes loading replace the set rather than add to it, and a missing key
        // leaves the set empty.
        completedLevelSet.Clear();
        ArrayList completedArray = null;
        JSONHelper.TryGetArray( table, "completedLevels", ref completedArray );
        if( completedArray != null )
        {
            for( int i = 0; i < completedArray.Count; i++ )
            {
                object cLevel = completedArray[i];
                // Only double entries are kept and any other entry is skipped without error;
                // Convert.ToInt32 rounds, so 4.0 becomes 4.
                if( cLevel != null && cLevel is double )
                {
                    int convertedInt = Convert.ToInt32( cLevel );
                    completedLevelSet.Add( convertedInt );
                }
            }
        }
    }
    
    public void Merge( CollectionLevelProgress otherProgress )
    {
        completedLevelSet.UnionWith( otherProgress.completedLevelSet );
    }
}

[System.Serializable]
public class RewardProgress
{
    public bool collected;

    public void ToJSON( Hashtable hashTable )
    {
        hashTable[ "collected" ] = collected;
    }
    
    public void FromJSON( Hashtable hashTable )
    {
        JSONHelper.TryGetBool( hashTable, "collected", ref collected );
    }
    
    public void Merge( RewardProgress rewardProgress )
    {
        // Once either side is collected, the result stays collected.
        collected = collected || rewardProgress.collected;
    }
}

[System.Serializable]
public class CustomFriendLevelProgress
{
	public zUser user { get; private set; }

    public int levelIndex;
    
    public string facebookID;
    
    public bool multipleUsersOnThisLevel;
    
    public void FromJSON(Hashtable hashTable)
    {
        // Level falls back to 0 when it is absent, but the casts below assume FacebookId is a
        // string and Multiple is a bool.
        levelIndex = IDictionaryExtension.ExtractValue<Hashtable, int>(hashTable, "Level", 0);

        facebookID = (string)hashTable["FacebookId"];

        multipleUsersOnThisLevel = (bool)hashTable["Multiple"];

		// Builds the user from the FacebookId only, passing null for the two middle arguments.
		user = zFriendFlixFriendDataManager.CreateUser(facebookID, null, null, true);
    }
}

[System.Serializable]
public class GameEventFriendProgress
{
	public List<CustomFriendLevelProgress> levels;

    public void FromJSON(Hashtable hashTable)
    {
        // When the key is absent, the existing list is left as it is; otherwise the list is reused
        // and cleared before it is refilled.
        ArrayList cLevelArray = (ArrayList)hashTable["FriendLevelProgress"];
        if(cLevelArray != null)
        {
			if(levels == null)
			{
				levels = new List<CustomFriendLevelProgress>();
			}
			else
			{
				levels.Clear();
			}

            // The foreach casts each element to Hashtable, so a non-table entry throws
            // InvalidCastException.
            foreach (Hashtable cLevel in cLevelArray)
            {
				CustomFriendLevelProgress cProgress = new CustomFriendLevelProgress();
                cProgress.FromJSON(cLevel);
				levels.Add(cProgress);
            }
        }
    }
}
