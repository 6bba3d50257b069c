/*
 * Shows the collection event popup. On enable it picks the authored layout whose tier count equals
 * the number of tiers in the active collection, shows only that layout and refreshes it.
 * UpdateProgress sums collected items across tier progress and required items across tiers. It
 * then fills the meter, lays tier markers along the bar at each tier's cumulative share, writes
 * the collected-over-required label and builds one gift per authored gift entry. Spawned objects
 * are tracked, so the next refresh destroys them before adding new ones.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class UICustomCollectionMapPopup : MonoBehaviour
{
    
    [Serializable]
    public class LayoutInfo
    {
        public int          m_EventTierAmountToEnable;
        public GameObject   m_LayoutRoot;
        public UIMeterLimiter m_ProgressMeter;
        public GameObject   m_ProgressBar;
        public GameObject   m_ProgressBarSmallAmount;
        public GameObject   m_BarTierMarkerPrefab;
        public UILabel      m_ItemsCollectedThisTier;
        public List<CustomCollectionTierGift.TierGiftSettings> m_TierGifts;  //this looks goofy but its the least amount of code to serialize out
    }

    private LayoutInfo          m_activeLayout;
    private GameEvent           currentEvent;
    private List<GameObject>    m_spawnedObjects = new List<GameObject>();
    /// <summary>
    /// Maps each label to its original text, which is used as the localization key, so the key
    /// survives after the label shows formatted text.
    /// </summary>
    private Dictionary<UILabel, string> m_labelKeys = new Dictionary<UILabel, string>();
    public List<LayoutInfo>     m_Layouts = new List<LayoutInfo>();

    void OnEnable()
    {
        currentEvent = GameEventManager.get.activeEvent;
        if (currentEvent != null && currentEvent.m_CustomCollection != null) {
            // Every layout is hidden; the last one whose tier count matches the event is kept.
            // With none matching, nothing is shown.
            m_activeLayout = null;
            foreach (LayoutInfo layout in m_Layouts) {
                layout.m_LayoutRoot.SetActive( false );
                if ( currentEvent.m_CustomCollection.tierList.Count == layout.m_EventTierAmountToEnable ) {
                    m_activeLayout = layout;
                }
            }

            if (m_activeLayout == null)
                return;

            m_activeLayout.m_LayoutRoot.SetActive( true );

            UpdateProgress();
        }
    }

    /// <summary>
    /// Each call adds new tier markers and gifts as children, replacing those added by the
    /// previous call.
    /// </summary>
    void UpdateProgress()
    {
        List<int> requiredTotalsPerTier = new List<int>();
        List<int> requiredTierCollectibles = new List<int>();
        List<int> collectedTotalsPerTier  = new List<int>();
        List<string> tierRewardIds = new List<string>();
        int totalItemsCollected = 0;

        // Markers and gifts from the previous refresh are removed first; without this, each enable
        // would add another full set.
        foreach (GameObject spawned in m_spawnedObjects)
            NGUITools.Destroy(spawned);
        m_spawnedObjects.Clear();

        
        foreach(CollectionTierProgress p in currentEvent.m_Progress.collectionTierProgressList)
        {
            totalItemsCollected += p.itemsCollected;
            collectedTotalsPerTier.Add(p.itemsCollected);
        }

        int requiredItemsToCompleteEvent = 0;
        foreach ( CustomCollectionInfo iTier in currentEvent.m_CustomCollection.tierList )
        {
            requiredItemsToCompleteEvent += iTier.requiredCollectibleAmount;
            requiredTierCollectibles.Add(iTier.requiredCollectibleAmount);
            // Totals are cumulative: tiers needing 10, 15 and 25 items give 10, 25 and 50, and the
            // last total is the whole event requirement.
            requiredTotalsPerTier.Add(requiredItemsToCompleteEvent);
            tierRewardIds.Add(iTier.customRewardID);
        }

        // display progress
        if(m_activeLayout.m_ProgressMeter != null)
        {
            int itemsCollectedThisTier = 0;
            int requiredItemCountForTier = 0;
            currentEvent.m_CustomCollection.GetTotalCollectedAndCollectionItemsUpToTier( ref itemsCollectedThisTier, ref requiredItemCountForTier);
            // The meter ratio comes from the collection's own counts rather than from the sums
            // computed above.
            m_activeLayout.m_ProgressMeter.fillAmount = (float)itemsCollectedThisTier / (float)requiredItemCountForTier;
        }

        // hide empty star at progress
        if ( totalItemsCollected == 0 && m_activeLayout.m_ProgressBarSmallAmount)
        {
            m_activeLayout.m_ProgressBarSmallAmount.gameObject.SetActive( false );
        }

        // find percentage marker will be along the progress bar
        float percentageComplete = (float)totalItemsCollected / (float)requiredItemsToCompleteEvent;

        // place the markers along the bar
        Bounds progressBarSize = NGUIMath.CalculateRelativeWidgetBounds( m_activeLayout.m_ProgressBar.transform );
        Vector3 finalPosition = new Vector3( progressBarSize.size.x  * percentageComplete, 0.0f, 0.0f );

        // tier markers
        foreach(int amount in requiredTotalsPerTier) 
        {
            // Each marker sits at its cumulative total over the event total; with totals 10, 25
            // and 50 on a bar 200 wide, the markers land at x 40, 100 and 200.
            percentageComplete = (float)amount / (float)requiredItemsToCompleteEvent;

            GameObject tierMarker = NGUITools.AddChild( m_activeLayout.m_ProgressBar, m_activeLayout.m_BarTierMarkerPrefab );
            m_spawnedObjects.Add(tierMarker);
            progressBarSize = NGUIMath.CalculateRelativeWidgetBounds( m_activeLayout.m_ProgressBar.transform );
            finalPosition = new Vector3( progressBarSize.size.x  * percentageComplete, 0.0f, 0.0f );
            tierMarker.transform.localPosition = new Vector3(finalPosition.x,tierMarker.transform.localPosition.y,tierMarker.transform.localPosition.z);

            UICustomCollectionBarTierMarker tierMarkerButton = tierMarker.GetComponent<UICustomCollectionBarTierMarker>();
            tierMarkerButton.m_AmountLabel.text = amount.ToString();
            
            // Only the final tier's marker, at exactly 100 percent, has its bar texture hidden.
            if (percentageComplete == 1.0f)
                tierMarkerButton.m_BarTexture.gameObject.SetActive(false);
        }

        if (m_activeLayout.m_ItemsCollectedThisTier != null)
        {
            string labelKey;
            // The first time a label is seen, its current text is cached as the key; later
            // refreshes format from the cache instead of from the already formatted text.
            if (!m_labelKeys.TryGetValue(m_activeLayout.m_ItemsCollectedThisTier, out labelKey))
            {
                labelKey = m_activeLayout.m_ItemsCollectedThisTier.text;
                m_labelKeys[m_activeLayout.m_ItemsCollectedThisTier] = labelKey;
            }
            // The label gets event-wide totals, for example 12 and 50, not counts for a single
            // tier.
            m_activeLayout.m_ItemsCollectedThisTier.text = UIGlobal.Localize( labelKey, totalItemsCollected, requiredItemsToCompleteEvent );
        }

        //build gifts
        for (int iGift = 0; iGift < m_activeLayout.m_TierGifts.Count; iGift++) {
            CustomCollectionTierGift.TierGiftSettings giftSettings = m_activeLayout.m_TierGifts[iGift];

            GameObject giftRoot = NGUITools.AddChild( giftSettings.m_GiftTransform, giftSettings.m_GiftPrefab );
            m_spawnedObjects.Add(giftRoot);
            CustomCollectionTierGift giftController = giftRoot.GetComponent<CustomCollectionTierGift>();
            // Gift i receives the cumulative total of tier i as its required amount, so the gift
            // list must be no longer than the tier list; with totals 10, 25 and 50, the second
            // gift shows 25.
            giftController.SetupGift( 
                    giftSettings.m_TierToOpenAt,
                    giftSettings.m_GiftClosedTextureReplacement,
                    giftSettings.m_GiftOpenTextureReplacement,
                    giftSettings.m_EnableTopTwinkleFX,
                    giftSettings.m_CoinGroupType,
                    requiredTotalsPerTier[iGift]);
        }
    }
}
