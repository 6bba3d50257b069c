/*
 * Shows one of two sets of UI objects depending on whether the active game event's purchased
 * content has an entry starting with premiumPurchaseId. It also fills the gift lists in the
 * purchased set from the matching custom purchase. The check runs on every enable and, unless
 * m_OnEnableOnly is set, again whenever any of four events arrives.
 */
using UnityEngine;
using System.Collections.Generic;

public class GameStreakPremiumPurchase : MonoBehaviour
{
    public bool m_OnEnableOnly = false;
	public string premiumPurchaseId;
	public List<GameObject> premiumNotPurchased;
	public List<GameObject> premiumPurchased;
    private ZEventBank m_EventBank;

	void OnEnable()
	{
        // With m_OnEnableOnly set no bank is created, so the null check in OnDisable skips the
        // removal.
        if (! m_OnEnableOnly)
        {
		
            m_EventBank = new ZEventBank(
			    ZEventBank.Listener<GameEventPremiumPurchasedEvent> ((e) => {
				    UpdatePremiumPurchases();
			    }),
                ZEventBank.Listener<GameEventStateRestartedEvent>((e) => {
                    UpdatePremiumPurchases();
                }),
                ZEventBank.Listener<RequestShowForPopupDestroy>((e) =>
                {
                    UpdatePremiumPurchases();
                }),
                ZEventBank.Listener<CustomPurchaseClearedEvent>((e) =>
                {
                    UpdatePremiumPurchases();
                })
            );		
        }
        UpdatePremiumPurchases();
	}

    void OnDisable()
    {
        if (m_EventBank != null)
        {
            m_EventBank.RemoveAll();
        }
    }

	
	void UpdatePremiumPurchases () {
		bool haveBeenPremiumPurchased = false;
		string purchaseId = string.Empty;

		GameEvent gameEventManager = GameEventManager.get.activeEvent;
		if(gameEventManager != null) {
			// Every entry is scanned, so if several match the prefix, the last match becomes
			// purchaseId.
			foreach(string purchasedContent in gameEventManager.m_Progress.purchasedContent) {
				if(purchasedContent.StartsWith(premiumPurchaseId)) {
					haveBeenPremiumPurchased = true;	
					purchaseId = purchasedContent;
				}
			}
		}
		
		// With no active event the flag stays false, so the not-purchased set is shown.
		if(!haveBeenPremiumPurchased) {
			foreach(GameObject premiumNotPurchasedUIItem in premiumNotPurchased ) {
				premiumNotPurchasedUIItem.SetActive(true);
			}
			foreach(GameObject premiumPurchasedUIItem in premiumPurchased ) {
				premiumPurchasedUIItem.SetActive(false);
			}
		} else {
			foreach(GameObject premiumPurchasedUIItem in premiumPurchased ) {
				premiumPurchasedUIItem.SetActive(true);
                // Every active UIPurchaseContentsList under the just-activated item receives the
                // gifts of the purchase whose ID matched above.
                UIPurchaseContentsList[] contentList = premiumPurchasedUIItem.GetComponentsInChildren<UIPurchaseContentsList>();
                if (contentList != null)
                {
                    foreach(UIPurchaseContentsList content in contentList)
                    {
                        content.Setup(gameEventManager.m_CustomPurchases.GetPurchase(purchaseId).gifts);
                    }
                }
			}
			foreach(GameObject premiumNotPurchasedUIItem in premiumNotPurchased ) {
				premiumNotPurchasedUIItem.SetActive(false);
			}
		}
	}
}
