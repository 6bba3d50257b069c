/*
 * Shows a dynamic sale popup and runs the in-app purchase of one of its products. Setup records in
 * local save data that the popup surfaced, fills the labels from the sale's strings, and builds
 * one slot per product in the layout whose slot count matches. While enabled, the popup listens
 * for UI button messages and receipt-validation warnings. A buy click stores the chosen slot in
 * m_PurchasingIAP, which the warning handler, the cancel command and the purchase callback all
 * read. SendAnalytics reads m_Sale, so Setup must run before any analytics event.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

using static DynamicSaleSystem;

public class UIDynamicSalePopup : MonoBehaviour
{
	[Serializable]
	public class Layout
	{
		[Serializable]
		public class Slot
		{
			public GameObject m_SlotPrefab;
			public Transform m_Transform;
		}

		public GameObject m_GameObject;
		public List<Slot> m_Slots;
	}

	[Serializable]
	public class DynamicLabel
	{
		public string m_Key;
		public UILabel m_Label;
		public UILabelRenderTexture m_LabelRT;
	}

	private static UIDynamicSalePopup instance { get; set; }

	public List<Layout> m_Layouts;
	public List<DynamicLabel> m_DynamicLabels;
	public UIDynamicSaleTimer m_SaleTimer;
	public UIButtonZ m_CancelButton;

	private ZEventBank m_EventBank;
	private Sale m_Sale;
	private string m_Location;

	/// <summary>
	/// Slot whose product is being bought; non-null from the buy click until coinPurchaseCompleted,
	/// and it blocks further buy clicks meanwhile.
	/// </summary>
	private UIDynamicSaleItemSlot m_PurchasingIAP;

	/// <summary>
	/// True while the receipt validation warning dialog is open for the current purchase.
	/// </summary>
	private bool m_bHasPurchaseCompleteWarning;

	public void Setup(Sale oSale, string sLocation)
	{
		m_Sale = oSale;
		m_Location = sLocation;

		LocalSaveData.setString("DynamicSaleLastSeenPopupSaleID", m_Sale.SaleID);

		// Surfacing date and highest level index are stored together, and save() then writes all
		// three values.
		LocalSaveData.setDate("SaleAutopopLastSurfacedDate", DateTime.Now, FBUtil.GetDateFormat());
		LocalSaveData.setInt("SaleAutopopLastSurfacedLevel", Game.Get.progressTracking.maxLevel.levelInfo.levelIndex);
		LocalSaveData.save();

		SendAnalytics("show");

		if( m_SaleTimer != null )
		{
			m_SaleTimer.Setup(m_Sale);
		}

		FillOutDynamicLabels(m_DynamicLabels);

		// With 3 products the first layout with exactly 3 slots is chosen; if none matches, every
		// layout is hidden and no slots are built, though the timer and labels are already set.
		Layout oLayout = FindLayout(m_Sale.Products.Count);
		if( oLayout == null )
			return;

		// Bounded by both counts, so extra products or extra slots are left unused.
		for( int i = 0; i < m_Sale.Products.Count && i < oLayout.m_Slots.Count; i++ )
		{
			Layout.Slot oSlot = oLayout.m_Slots[i];

			GameObject oProductObject = NGUITools.AddChild(oSlot.m_Transform.gameObject, oSlot.m_SlotPrefab);

			UIDynamicSaleItemSlot oProduct = oProductObject.GetComponent<UIDynamicSaleItemSlot>();
			if( oProduct != null )
			{
				oProduct.Setup(m_Sale.Products[i]);
				// Slot labels are filled from the sale's strings, like the popup's own labels.
				FillOutDynamicLabels(oProduct.m_DynamicLabels);
			}
		}
	}

	private void OnDestroy()
	{
		SendAnalytics("close");
	}

	private void OnEnable()
	{
		instance = this;

		m_EventBank = new ZEventBank(
			ZEventBank.Listener<UIMessageEvent>(OnUIMessageEvent),
			ZEventBank.Listener<IAPPurchaseCompleteWarningEvent>(OnPurchaseCompleteWarning)
			);
	}
	
	private void OnDisable()
	{
		instance = null;

		m_EventBank.RemoveAll();
	}
	
	private void FillOutDynamicLabels(List<DynamicLabel> oDynamicLabels)
	{
		if( oDynamicLabels != null )
		{
			for( int i = 0; i < oDynamicLabels.Count; i++ )
			{
				// A null or empty value leaves the label's existing text untouched.
				string sValue = m_Sale.GetString(oDynamicLabels[i].m_Key);

				if( !String.IsNullOrEmpty(sValue) )
				{
					UIGlobal.setLabelTextSafe(oDynamicLabels[i].m_Label, sValue);

					if( oDynamicLabels[i].m_LabelRT != null )
					{
						oDynamicLabels[i].m_LabelRT.RequestTextChange(sValue);
					}
				}
			}
		}
	}

	private Layout FindLayout(int nQuantity)
	{
		Layout oLaoyout = null;
		// The loop stops at the first layout whose slot count equals the quantity.
		for( int i = 0; oLaoyout == null && i < m_Layouts.Count; i++ )
		{
			if( m_Layouts[i].m_Slots.Count == nQuantity )
			{
				oLaoyout = m_Layouts[i];
			}
		}

		for( int i = 0; i < m_Layouts.Count; i++ )
		{
			// Only the chosen layout stays active; a null result deactivates them all.
			UIGlobal.setActiveSafe(m_Layouts[i].m_GameObject,m_Layouts[i] == oLaoyout);
		}

		return oLaoyout;
	}
	
	private void OnUIMessageEvent(UIMessageEvent e)
	{
		switch( e.buttonZ.m_ClickCommand )
		{
		case "buy_sale_item":
			// A second buy click is ignored while a purchase is pending.
			if( m_PurchasingIAP == null )
			{
				// The slot is looked up under the clicked button's owner, so the button must sit
				// with its slot.
				m_PurchasingIAP = e.buttonZ.m_Owner.GetComponentInChildren<UIDynamicSaleItemSlot>();

				//Start purchase once found valid iap among the slot buttons
				if( m_PurchasingIAP != null && m_PurchasingIAP.m_IAPProduct != null )
				{
					// The busy dialog stays up until the purchase callback or a validation warning
					// hides it.
					ZEventSystem.Raise(new ShowBusyDialogEvent(true, true, true));
					IAPManager.instance.purchaseIAP(m_PurchasingIAP.m_IAPProduct.m_Identifier, coinPurchaseCompleted);
				}
			}
			break;

		case "cancel_iap_validation_warning":
			//if waiting for a user decision regarding iap receipt validation, abort the purchase and cancel dialog
			if( m_bHasPurchaseCompleteWarning )
			{
				UIGlobal.instance.CloseReceiptValidationWarningDialog();
				m_bHasPurchaseCompleteWarning = false;

				// Aborts the pending purchase of the stored product.
				IAPManager.instance.CancelPurchase(m_PurchasingIAP.m_IAPProduct);

				// Raises a UI message for the cancel button, the same step taken after a
				// successful purchase.
				ZEventSystem.Raise(new UIMessageEvent(m_CancelButton, null));
			}
			break;

		default:
			break;
		}
	}

	private void coinPurchaseCompleted(bool bSuccess, int nTotalPurchaseCents, IAPManager.PurchaseStatus eStatus)
	{
		// The busy dialog is hidden on every outcome, success or not.
		ZEventSystem.Raise(new ShowBusyDialogEvent(false, true, true));

		if( m_bHasPurchaseCompleteWarning )
		{
			UIGlobal.instance.CloseReceiptValidationWarningDialog();
			m_bHasPurchaseCompleteWarning = false;
		}

		if( bSuccess )
		{
			if( m_PurchasingIAP != null && m_PurchasingIAP.m_IAPProduct != null )
			{
				SOList oExtra = new SOList();
				oExtra.Add("purchase_id", m_PurchasingIAP.m_IAPProduct.friendlyNameAN);
				oExtra.Add("purchase_price", m_PurchasingIAP.m_IAPProduct.priceCents);
				SendAnalytics("accept", oExtra);
			}

			DynamicSaleSystem.instance.SalePurchased(m_Sale);

			zFriendFlixUser.DoIAPPurchase(m_PurchasingIAP.m_IAPProduct, nTotalPurchaseCents, 0f);

			ZEventSystem.Raise(new UIMessageEvent(m_CancelButton, null));

			//Check for the purchase of certain special products that may have queued gifts
			UIGlobal.instance.ShowQueuedGifts();
		}

		// Cleared on failure too, so another buy click can start a new purchase.
		m_PurchasingIAP = null;
	}

	//The purchase in progress got a receipt validation warning: hide the busy dialog and show the warning
	private void OnPurchaseCompleteWarning(IAPPurchaseCompleteWarningEvent e)
	{
		// A repeated warning while the dialog is open is ignored.
		if( m_bHasPurchaseCompleteWarning )
		{
			return;
		}

		// Only a warning for the product this popup is buying is handled.
		if( m_PurchasingIAP != null && m_PurchasingIAP.m_IAPProduct != null && m_PurchasingIAP.m_IAPProduct == e.Product )
		{
			m_bHasPurchaseCompleteWarning = true;
			ZEventSystem.Raise(new ShowBusyDialogEvent(false, true, true));
			UIGlobal.instance.ShowReceiptValidationWarningdDialog();
		}
	}

	private void SendAnalytics(string sEvent, SOList oExtra = null)
	{
		string sPrefabName = string.Empty;
		if( this.gameObject != null && this.gameObject.name != null )
		{
			// Strips the instantiation suffix, so "SalePopupA(Clone)" becomes "SalePopupA".
			sPrefabName = this.gameObject.name.Replace("(Clone)","");
		}

		SOList oDialogInfo = new SOList();
		oDialogInfo.Add("sale_id", m_Sale.SaleID);
		oDialogInfo.Add("creative", m_Sale.PrefabName);
		oDialogInfo.Add("actual_prefab", sPrefabName);
		oDialogInfo.Add("location", m_Location);

		// Product keys carry the index, such as product_id_0 and product_price_0; products unknown
		// to IAPManager are skipped.
		for( int i = 0; i < m_Sale.Products.Count; i++ )
		{
			IAPManager.zIAPProduct oProduct = IAPManager.instance.getIAPProduct(m_Sale.Products[i]);
			if( oProduct != null )
			{
				oDialogInfo.Add("product_id_" + i, oProduct.friendlyNameAN);
				oDialogInfo.Add("product_price_" + i, oProduct.priceCents);
			}

			oDialogInfo.Add("num_products", m_Sale.Products.Count);
		}

		if( oExtra != null )
		{
			foreach(KeyValuePair<string, object> oPair in oExtra )
			{
				oDialogInfo.Add(oPair.Key, oPair.Value);
			}
		}

		Analytics.TrackCount("dialog", 1, "dynamic_sale", sEvent, m_Sale.SaleID, m_Sale.AnalyticsID, null, null);
	}
}
