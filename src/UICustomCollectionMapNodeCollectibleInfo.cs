/*
 * Shows an incomplete-level icon on a map node when the event's collection applies to the current
 * chapter set and the level is not yet completed in the active progress. Setup destroys any icon
 * it built before, so it can be rerun on enable and on every game event state update without
 * piling up instances.
 */
using UnityEngine;

public class UICustomCollectionMapNodeCollectibleInfo : MonoBehaviour
{
    private int m_nLevelIndex = -1;

    public Transform m_BankedTransform;
    public Transform m_CompletedTransform;
    public Transform m_IncompleteTransform;

    private GameObject m_prefabInstance;
    
    private ZEventBank m_EventBank;

    void OnEnable()
    {
        m_EventBank = new ZEventBank(
            ZEventBank.Listener<GameEventStateUpdatedEvent>(OnGameEventStateUpdatedEvent )
            );
        // An index of -1 means Setup has never been given a level, so nothing is rebuilt.
        if ( m_nLevelIndex > -1 )
        {
            Setup( m_nLevelIndex );
        }
    }

    void OnDisable()
    {
        m_EventBank.RemoveAll();
    }

    void OnGameEventStateUpdatedEvent( GameEventStateUpdatedEvent e )
    {
        Setup( m_nLevelIndex );
    }

    public void Setup( int nLevelIndex )
    {
        if ( m_prefabInstance != null )
        {
            Destroy( m_prefabInstance );
        }

        m_nLevelIndex = nLevelIndex;
        if ( m_nLevelIndex < 0 )
        {
            return;
        }

        GameEvent gameEvent = GameEventManager.get.activeEvent;
        CustomCollection collection = null;
        if ( gameEvent == null )
        {
            return;
        }

        collection = gameEvent.m_CustomCollection;
        if ( collection == null )
        {
            return;
        }

        if ( !collection.IsCurrentChapterSetEligible() )
        {
            return;
        }

       
        CustomCollectionInfo currentTierInfo = collection.GetActiveTierData();
        if ( currentTierInfo == null )
        {
            return;
        }

        CollectionLevelProgress currentProgress = collection.GetActiveLevelProgress();
        // Missing progress is treated like an uncompleted level; completed levels get no icon.
        if ( currentProgress == null || !currentProgress.HasCompletedLevel( nLevelIndex ) )
        {
            m_prefabInstance = Prefabber.Build( Prefabber.LoadGameObject( currentTierInfo.incompleteUIIconPrefab ), m_IncompleteTransform );
        }
    }
}
