/*
 * Fills a premium purchase popup from the active game event each time it is enabled. The current
 * custom purchase for m_PurchaseIdPrefix is looked up against level progress. The gift list,
 * button location and cost label are set only if a coin product exists for that purchase's ID. A
 * cleared-purchase event resets the gift list.
 */
using UnityEngine;
using System.Collections.Generic;


public class CustomStreakPremiumPurchasePopup : MonoBehaviour
{
    public UIPurchaseContentsList m_PurchaseContentsList;
    public UIButtonZ m_PurchaseButton;
    public UILabel m_Cost;

    public string m_PurchaseIdPrefix;

    private ZEventBank m_EventBank;

	#region MonoBehaviour_Methods

	
	private void OnEnable()
	{
        m_EventBank = new ZEventBank(
            ZEventBank.Listener<CustomPurchaseClearedEvent>(OnCustomPurchaseClearedEvent)
            );

        CustomPurchases customPurchases = GameEventManager.get.activeEvent.m_CustomPurchases;
        List<LevelProgress> progress = GameEventManager.get.activeEvent.m_Progress.levels;
        CustomPurchase cp = customPurchases.GetCurrentPurchase(progress, m_PurchaseIdPrefix);

		// With no current purchase or no matching product nothing is written, so the UI keeps
		// whatever it last showed.
		if (cp != null) {
			CoinPurchaseProduct p = CoinPurchaseProducts.instance.getProduct(cp.purchaseID);
			if (p != null) {
                m_PurchaseContentsList.Setup(cp.gifts);
				if(m_PurchaseButton != null) m_PurchaseButton.m_ButtonLocation = cp.purchaseID;
                if (m_Cost != null) m_Cost.text = p.Cost.ToString();
			}
		}

	}
	
	private void OnDisable()
	{
        if (m_EventBank != null)
        {
            m_EventBank.RemoveAll();
            m_EventBank = null;
        }
	}

    #endregion

    #region ZEvents

    private void OnCustomPurchaseClearedEvent(CustomPurchaseClearedEvent e)
    {
        m_PurchaseContentsList.Reset();
    }

    #endregion
}
