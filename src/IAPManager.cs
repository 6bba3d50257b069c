using System;
using System.Collections;
using System.Collections.Generic;
using AppStoreBackend;
using UnityEngine;

/// <summary>
/// The real-money products (coin packs) and their purchase through the app store. One purchase at
/// a time: its callback is told whether the store took payment, the player's total spend in cents
/// after it, and how it ended; IAPPurchaseEvent is raised with the same outcome. Granting what was
/// bought is the caller's (zFriendFlixUser.DoIAPPurchase).
/// </summary>
public class IAPManager : MonoBehaviour
{
	public enum PurchaseStatus
	{
		Success,
		NotPaid,
		Cancelled,
		UnknownProduct,
		Busy
	}

	[Serializable]
	public class zIAPProduct
	{
		public string m_Identifier;
		public string friendlyNameAN;
		public int priceCents;
		public int m_Coins;

		// Extra coins a running promotion (a bonus gold micro event) adds while it lasts.
		[NonSerialized]
		public int promotionBonusAmount;

		public int totalCoins
		{
			get { return m_Coins + promotionBonusAmount; }
		}
	}

	public delegate void PurchaseCallback(bool bSuccess, int nTotalPurchaseCents, PurchaseStatus eStatus);

	private const string TOTAL_PURCHASE_CENTS_KEY = "IAPTotalPurchaseCents";
	private const string LAST_PURCHASE_DATE_KEY = "IAPLastDate";

	public List<zIAPProduct> m_Products = new List<zIAPProduct>();

	public static IAPManager instance { get; private set; }

	private zIAPProduct m_PurchasingProduct;
	private AppStore.Transaction m_Transaction;

	public int totalPurchaseCents
	{
		get { return LocalSaveData.getInt(TOTAL_PURCHASE_CENTS_KEY, 0); }
	}

	public bool isPurchasing
	{
		get { return m_PurchasingProduct != null; }
	}

	void Awake()
	{
		instance = this;
	}

	void OnDestroy()
	{
		if (instance == this)
		{
			instance = null;
		}
	}

	public zIAPProduct getIAPProduct(string sIdentifier)
	{
		return m_Products.Find(p => p.m_Identifier == sIdentifier);
	}

	public void purchaseIAP(string sIdentifier, PurchaseCallback callback)
	{
		zIAPProduct oProduct = getIAPProduct(sIdentifier);
		if (oProduct == null || m_PurchasingProduct != null)
		{
			PurchaseStatus eStatus = oProduct == null ? PurchaseStatus.UnknownProduct : PurchaseStatus.Busy;
			Debug.LogWarning("IAPManager: purchase of " + sIdentifier + " refused: " + eStatus);
			if (callback != null)
			{
				callback(false, totalPurchaseCents, eStatus);
			}
			return;
		}

		m_PurchasingProduct = oProduct;
		m_Transaction = AppStore.Purchase(oProduct.m_Identifier);
		StartCoroutine(crPurchase(oProduct, m_Transaction, callback));
	}

	/// <summary>
	/// Cancels the purchase of this product if the store has not answered yet.
	/// </summary>
	public void CancelPurchase(zIAPProduct oProduct)
	{
		if (oProduct != null && oProduct == m_PurchasingProduct && m_Transaction != null)
		{
			AppStore.Cancel(m_Transaction);
		}
	}

	private IEnumerator crPurchase(zIAPProduct oProduct, AppStore.Transaction oTransaction, PurchaseCallback callback)
	{
		AppStore.Answer eAnswer;
		while ((eAnswer = AppStore.Poll(oTransaction)) == AppStore.Answer.Waiting)
		{
			yield return null;
		}

		m_PurchasingProduct = null;
		m_Transaction = null;

		PurchaseStatus eStatus;
		string sError = null;
		if (eAnswer == AppStore.Answer.Paid)
		{
			eStatus = PurchaseStatus.Success;
			LocalSaveData.addInt(TOTAL_PURCHASE_CENTS_KEY, oProduct.priceCents);
			LocalSaveData.setDate(LAST_PURCHASE_DATE_KEY, DateTime.Now, null);
			LocalSaveData.save();
		}
		else if (eAnswer == AppStore.Answer.Cancelled)
		{
			eStatus = PurchaseStatus.Cancelled;
			sError = "cancelled";
		}
		else
		{
			eStatus = PurchaseStatus.NotPaid;
			sError = "not paid";
		}

		Debug.Log("IAPManager: purchase of " + oProduct.m_Identifier + ": " + eStatus);
		ZEventSystem.Raise(new IAPPurchaseEvent(oProduct, eStatus, oTransaction.OrderId, sError));
		if (callback != null)
		{
			callback(eStatus == PurchaseStatus.Success, totalPurchaseCents, eStatus);
		}
	}
}
