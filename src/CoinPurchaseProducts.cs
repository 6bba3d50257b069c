using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The products sold for coins (data in Resources/Store/CoinPurchaseProducts) and the purchase
/// itself: the coins come out of the player's Parse wallet through a wallet modifier, which the back
/// end must accept; if it does not, the modifier's changes are reverted.
/// </summary>
public class CoinPurchaseProducts : ScriptableObject
{
	const string RESOURCE_PATH = "Store/CoinPurchaseProducts";

	public List<CoinPurchaseProduct> m_Products = new List<CoinPurchaseProduct>();

	static CoinPurchaseProducts ms_Instance;

	public static CoinPurchaseProducts instance
	{
		get
		{
			if (ms_Instance == null)
			{
				ms_Instance = Resources.Load(RESOURCE_PATH) as CoinPurchaseProducts;
			}
			return ms_Instance;
		}
	}

	public CoinPurchaseProduct getProduct(string sID)
	{
		return m_Products.Find(p => p.ID == sID);
	}

	/// <summary>
	/// Buys the product with coins. Without a modifier the plain spend of its cost is used. The
	/// balance is read fresh from the back end first, so coins spent on another device count.
	/// </summary>
	public IEnumerator tryPurchaseProductCR(string sID, CPurchaseResult oResult, CParseWalletModifier oModifier = null)
	{
		oResult.m_oPurchaseResult = CPurchaseResult.EResult.Failed;
		CoinPurchaseProduct oProduct = getProduct(sID);
		if (oProduct == null)
		{
			oResult.m_oPurchaseResult = CPurchaseResult.EResult.UnknownProduct;
			yield break;
		}
		if (!CParseWrapper.IsLoggedIn)
		{
			oResult.m_oPurchaseResult = CPurchaseResult.EResult.NotLoggedIn;
			yield break;
		}
		if (oModifier == null)
		{
			oModifier = new CParseWalletModifierSpend(oProduct.Cost);
		}

		CParseWrapper oWrapper = CParseWrapper.instance;
		bool bFetched = false;
		yield return oWrapper.StartCoroutine(oWrapper.crFetchUser(b => bFetched = b));
		if (!bFetched)
		{
			yield break;
		}

		ZParseUser oUser = CParseWrapper.User;
		if (!oModifier.Modify(oUser))
		{
			CParseWalletModifierSpend oSpend = oModifier as CParseWalletModifierSpend;
			if (oSpend != null && oSpend.FailedBecauseOfInsufficientFunds())
			{
				oResult.m_oPurchaseResult = CPurchaseResult.EResult.NotEnoughCoins;
			}
			yield break;
		}

		zCurrentUser.instance.save(UserDataStore.LocalAndServer);
		yield return oWrapper.StartCoroutine(oWrapper.crSaveData());
		if (!oWrapper.lastSaveSucceeded)
		{
			// The reverted data replaces the refused save, so it is what goes up next.
			oModifier.Revert(oUser);
			zCurrentUser.instance.save(UserDataStore.LocalAndServer);
			yield break;
		}
		Debug.Log("Bought " + sID + " for " + oProduct.Cost + " coins");
		oResult.m_oPurchaseResult = CPurchaseResult.EResult.Success;
	}
}
