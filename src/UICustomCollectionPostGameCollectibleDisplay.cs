using UnityEngine;
using System.Collections.Generic;

// Put this component on a GUI Element (usually the BottomLevelinfo) that you want to see
// the inactive/active CustomCollectible pieces in the Coinc's of the AP Piece terminals
public class UICustomCollectionPostGameCollectibleDisplay : MonoBehaviour
{
    public bool isPreGameContext = false;

	void Start()
	{
        CustomCollection customCollection = null;
        if ( GameEventManager.get.activeEvent != null )
        {
            customCollection = GameEventManager.get.activeEvent.m_CustomCollection;
        }

		if ( customCollection == null )
			return;

        if ( isPreGameContext )
        {
            SetupPreGame( customCollection );
        }
        else
        {
            SetupPostGame( customCollection );
        }
    }

    private void SetupPreGame( CustomCollection customCollection )
    {
        // Nothing is shown when the selected level is not eligible, or when the tier or its drop
        // data is missing.
        if ( !customCollection.IsLevelEligible( Game.Get.selected ) )
        {
            return;
        }

        // Get the active CustomCollectionInfo (from the Game's GameEvent)
        // Find the CustomCollectionDropData with the id from that

        // Verify the tier is valid
        CustomCollectionInfo tierInfo = customCollection.GetActiveTierData();
        if ( tierInfo == null )
        {
            return;
        }

        // Verify we found this DropData...if we didn't we need to get off this train because it ain't getting off this track.
        CustomCollectionDropData dropData = customCollection.GetDropData( tierInfo.dropDataID );
        if ( dropData == null )
        {
            return;
        }

        // Instance the prefab...maybe isn't even needed.
        GameObject prefab = Prefabber.Build( Prefabber.LoadGameObject( customCollection.postGameBadgeBuilderPrefab ), transform );
        UICustomCollectionPostGameBadge postGameComponent = prefab.GetComponent<UICustomCollectionPostGameBadge>();
        if(postGameComponent == null)
            return;

        // The pre-game count label is hidden, leaving just the badge image.
        postGameComponent.countLabel.gameObject.SetActive( false );



        // Instance the prefab off of drop data and apply to it pre-game badge
        GameObject badgePrefab = Prefabber.LoadGameObject( dropData.postGameBadgePrefab );
        postGameComponent.SetupPreGameBadge( badgePrefab );
    }

    private void SetupPostGame( CustomCollection customCollection )
    {
        // Get the first earned pres data to use (from the game outcome)
        CustomCollection.EarnedPresData presData = null;
        // Only the first entry of the dictionary is used; with several entries, which one comes
        // first is not fixed.
        foreach(KeyValuePair<string,CustomCollection.EarnedPresData> kvp in customCollection.earnedPresDataDictionary)
        {
            presData = kvp.Value;
            break;
        }

        // for some reason we dont have any pres data, so get lost
        if(presData == null)
            return;

        // Instance the prefab...maybe isn't even needed.
        GameObject builderPrefab = Prefabber.Build( Prefabber.LoadGameObject( customCollection.postGameBadgeBuilderPrefab ), transform );
        UICustomCollectionPostGameBadge postGameComponent = builderPrefab.GetComponent<UICustomCollectionPostGameBadge>();
        if(postGameComponent == null)
            return;

        // Instance the prefab off of drop data
        GameObject badgePrefab = Prefabber.LoadGameObject( presData.tableDropData.postGameBadgePrefab );
        
        postGameComponent.SetupPostGameBadge( badgePrefab, presData.totalValueCollected );
    }
}
