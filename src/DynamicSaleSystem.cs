using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Singleton that turns the remote config's current-sale JSON into one Sale, records per-sale
/// purchase counts for the user, and registers the sale as an outside offer in the Bank.
/// </summary>
public class DynamicSaleSystem : MonoBehaviour
{
	//==================================================================================================================
	// used to raise notifications to all parts of the game that a sale product has been purchased
	public class SaleProductPurchasedEvent : ZGameEvent
	{
		/// <summary>
		/// Raised by SalePurchased after the purchase count is updated, so listeners see the new
		/// count.
		/// </summary>
		public SaleProductPurchasedEvent(string sSaleID)
		{
			SaleID = sSaleID;
		}

		public string SaleID { get; private set; }
	}

	//==================================================================================================================
	// used to store a record of a sale and how many times it has been purchased
	private class StoredSaleInfo
	{
		// json keys
		private const string SALE_ID_KEY = "SaleID";
		private const string TIMES_PURCHASED_KEY = "TimesPurchased";

		//------------------------------------------------------------------------------------------------------------------
		public StoredSaleInfo(string sSaleID, DateTime oStartDate, DateTime oEndDate)
		{
			SaleID = sSaleID;
			TimesPurchased = 0;
			StartDate = oStartDate;
			EndDate = oEndDate;
		}

		//------------------------------------------------------------------------------------------------------------------
		public StoredSaleInfo(Hashtable oHashtable)
		{
			// Missing keys fall back to an empty id and zero purchases, so a malformed record
			// loads rather than throws.
			SaleID = oHashtable.ExtractValue(SALE_ID_KEY, string.Empty);
			TimesPurchased = oHashtable.ExtractValue(TIMES_PURCHASED_KEY, 0);

			// Unparseable or missing dates become DateTime.MinValue.
			StartDate = NetworkTime.ParseDateTime(oHashtable.ExtractValue("StartDate", string.Empty), DateTime.MinValue);
			EndDate = NetworkTime.ParseDateTime(oHashtable.ExtractValue("EndDate", string.Empty), DateTime.MinValue);
		}

		//------------------------------------------------------------------------------------------------------------------
		public string SaleID { get; set; }
		public int TimesPurchased { get; set; }

		public DateTime StartDate { get; set; }
		public DateTime EndDate { get; set; }

		//------------------------------------------------------------------------------------------------------------------
		public Hashtable Serialize()
		{
			Hashtable oHashtable = new Hashtable();

			oHashtable[SALE_ID_KEY] = SaleID;
			oHashtable[TIMES_PURCHASED_KEY] = TimesPurchased;

			oHashtable["StartDate"] = NetworkTime.DateTimeToString(StartDate);
			oHashtable["EndDate"] = NetworkTime.DateTimeToString(EndDate);

			return oHashtable;
		}
	}

	//==================================================================================================================
	// used to provide sale information to the rest of the game
	public class Sale
	{
		public Sale(string sSaleID, string sAnalyticsID, DateTime oStartDate, DateTime oEndDate,
					bool bShowSimplifiedTimer, int nSimplifiedTimeMin,
					int nMaxPurchases,
					string sPrefabName, string sButtonPrefabName, bool bRequireDynamicPrefab, 
					List<string> oProducts,
					Dictionary<string, string> oStringsDict)
		{
			SaleID = sSaleID;
			AnalyticsID = sAnalyticsID;
			StartDate = oStartDate;
			EndDate = oEndDate;

			ShowSimplifiedTimer = bShowSimplifiedTimer;
			SimplifiedTimeMin = nSimplifiedTimeMin;

			MaxPurchases = nMaxPurchases;

			PrefabName = sPrefabName;
			ButtonPrefabName = sButtonPrefabName;
			RequireDynamicPrefab = bRequireDynamicPrefab;

			Products = oProducts;

			Strings = oStringsDict;
		}

		public string SaleID { get; private set; }
		public string AnalyticsID { get; private set; }
		public DateTime StartDate { get; private set; }
		public DateTime EndDate { get; private set; }
		public bool ShowSimplifiedTimer { get; private set; }
		public int SimplifiedTimeMin { get; private set; }

		public int MaxPurchases { get; private set; }

		public string PrefabName { get; private set; }
		public string ButtonPrefabName { get; private set; }
		public bool RequireDynamicPrefab { get; private set; }
		/// <summary>
		/// First path segment of PrefabName, e.g. "summer/SalePopup" gives "summer"; a name with no
		/// slash returns the whole name, and an empty name returns null.
		/// </summary>
		public string AssetBundleName { get 
		{
			if (!string.IsNullOrEmpty(PrefabName))
			{
				string[] oParts = PrefabName.Split('/');
				if (oParts != null && oParts.Length > 0)
				{
					return oParts[0];
				}
			}
			return null;
		}}

		public List<string> Products;

		/// <summary>
		/// Zero or a negative MaxPurchases means the sale never runs out.
		/// </summary>
		public bool AllowInfinitePurchases { get { return MaxPurchases < 1; } }
		/// <summary>
		/// Both compare against UtcNow, so StartDate and EndDate must already be in UTC.
		/// </summary>
		public bool HasStarted { get { return (DateTime.UtcNow > StartDate); } }
		public bool HasEnded { get { return (DateTime.UtcNow > EndDate); } }
		public TimeSpan TimeRemaining { get { return (EndDate.Subtract(DateTime.UtcNow)); } }

		private Dictionary<string, string> Strings { get; set; }

		public string GetString(string sKey)
		{
			string sString = null;
			// Throws if Strings is null; BuildSales always passes a dictionary from
			// ExtractStrings.
			if (Strings.TryGetValue(sKey, out sString))
			{
				return sString;
			}
			return null;
		}
	}

	//==================================================================================================================
	// constants
	private const string DYNAMIC_SALES_STORED_SALE_INFO_KEY = "DynamicSales_StoredSaleInfo";
	private const UserDataStore DYNAMIC_SALES_STORED_SALE_INFO_DATA_STORE = UserDataStore.Local;
	/// <summary>
	/// Cap on how many sale records are kept; the oldest are dropped first when a new sale id
	/// arrives.
	/// </summary>
	private const int MAX_STORED_SALE_INFOS = 10;

	private const string DEFAULT_LANGUAGE = "English";

	//==================================================================================================================
	// properties
	public static DynamicSaleSystem instance { get; private set; }

	//==================================================================================================================
	// private data
	private Sale m_oCurrentSale = null;

	private List<StoredSaleInfo> m_oStoredSaleInfoList = null;

	//==================================================================================================================
	// unity methods
	//--------------------------------------------------------------------------
	private void Awake() 
	{
		instance = this;

		// Stored infos and sales can only be built once config values are available.
		GameConfig.ExecuteAfterLoad(OnGameConfigLoaded);
	}

	//==================================================================================================================
	// public methods
	//--------------------------------------------------------------------------
	// retrieves the current sale (if any) that is available
	public Sale GetCurrentAvailableSale()
	{
		// first make sure we have a sale started
		if (m_oCurrentSale != null && m_oCurrentSale.HasStarted && !m_oCurrentSale.HasEnded)
		{
			// if the prefab doesn't exist, or we don't require it to be downloaded return the sale
			if (string.IsNullOrEmpty(m_oCurrentSale.PrefabName) ||
				!m_oCurrentSale.RequireDynamicPrefab ||
				ZAssetBundleSystem.IsFetched(m_oCurrentSale.AssetBundleName))
			{
				// we should always have a store record at this point.
				StoredSaleInfo oStoredSaleInfo = GetStoredSaleInfo(m_oCurrentSale.SaleID);
				// A missing record hides the sale rather than letting it be bought without a
				// purchase count.
				if (oStoredSaleInfo != null)
				{
					// check if we can show this sale
					if (m_oCurrentSale.AllowInfinitePurchases ||
						oStoredSaleInfo.TimesPurchased < m_oCurrentSale.MaxPurchases)
					{
						// make sure we have at least one product
						if (m_oCurrentSale.Products.Count > 0)
						{
							return m_oCurrentSale;
						}
					}
				}
			}
		}
		return null;
	}

	//------------------------------------------------------------------------------------------------------------------
	// this method is called when the user purchases a product, and records the sale as having been purchased
	public void SalePurchased(Sale oSale)
	{
		StoredSaleInfo oStoredSaleInfo = GetStoredSaleInfo(oSale.SaleID);
		if (oStoredSaleInfo != null)
		{
			// Only a sale that already has a record is counted; the event below is raised either
			// way.
			oStoredSaleInfo.TimesPurchased++;
			SaveStoredSaleInfos();
		}

		// raise a notification that a sale product was purchased
		ZEventSystem.Raise(new SaleProductPurchasedEvent(oSale.SaleID));
	}

	//==================================================================================================================
	// private methods
	//--------------------------------------------------------------------------
	// this method is called when the game config is loaded; creates the current sale object (if any)
	private void OnGameConfigLoaded()
	{
		// Stored infos must load before BuildSales, which reads and appends to this list.
		LoadStoredSaleInfos();

		StartCoroutine(WaitForLanguageAndBuildSales());
	}
	
	//--------------------------------------------------------------------------
	// waits until we've received a valid language to build the sales and store the new string values
	private IEnumerator WaitForLanguageAndBuildSales()
	{
		// ExtractStrings looks up text by the current language, so building waits until a language
		// code is set.
		while (zApplication.instance.languageCode == null)
		{
			yield return null;
		}

		BuildSales();
	}

	//--------------------------------------------------------------------------
	private void ClearSales()
	{
		if (m_oCurrentSale != null)
		{
			// unset it's fetch state just to try and keep things clean
			string sAssetBundleName = m_oCurrentSale.AssetBundleName;
			if (!string.IsNullOrEmpty(sAssetBundleName))
			{
				ZAssetBundleSystem.SetFetch(sAssetBundleName, false);
			}
		}

		m_oCurrentSale = null;
	}


	//--------------------------------------------------------------------------
	// builds the sales from the config file
	public void BuildSales()
	{
		// Clearing first means any early return below leaves no current sale and releases the
		// previous bundle fetch.
		ClearSales();

		// do we have a config for this?
		if (!Config.isLoaded) { return; }

		// get the required player level before this should be shown
		int nRequiredPlayerLevel = Config.getValue("DynamicSalesRequiredLevel", 13);
		// The level index is zero-based, so the default of 13 needs index 12 or higher.
		if (zFriendFlixUser.lastCompletedLevelIndex < nRequiredPlayerLevel - 1) { return; }

		// get the json for the sale
		string sJson = Config.getValue("DynamicSalesCurrentSale", string.Empty);
		if (string.IsNullOrEmpty(sJson))
		{
			// no current sale
			return;
		}

		var oRawCurrentSales = ZMiniJSON.Decode(sJson, ZMiniJSON.EJSONNumberDecoding.eDecodeAsDouble) as Hashtable;
		if (oRawCurrentSales == null) { return; }

		// get the sale id
		string sSaleID = oRawCurrentSales.ExtractValue("SaleID", string.Empty);
		if (string.IsNullOrEmpty(sSaleID)) { return; }

		// get the analytics id
		string sAnalyticsID = oRawCurrentSales.ExtractValue("AnalyticsID", string.Empty);
		if (string.IsNullOrEmpty(sAnalyticsID)) { return; }

		// get the start and end dates
		DateTime oStartDate;
		DateTime oEndDate;
		DateTime oSoftEndDate;
		// Once a record exists its stored dates win, so a duration-based sale keeps the end date
		// computed on its first build instead of restarting each launch.
		if (!TryGetStartAndEndDates(oRawCurrentSales, sSaleID, out oStartDate, out oEndDate, out oSoftEndDate)) { return; }

		// check for local time
		bool bUseLocalTime = oRawCurrentSales.ExtractValue("UseLocalTime", false);
		// Parsed dates are treated as local time and converted; without this flag they are used as
		// if already UTC.
		if (bUseLocalTime)
		{
			oStartDate = oStartDate.ToUniversalTime();
			oEndDate = oEndDate.ToUniversalTime();
			oSoftEndDate = oSoftEndDate.ToUniversalTime();
		}

		// validate the enable dates
		string sEnableDate = oRawCurrentSales.ExtractValue<Hashtable, string>("EnableDate", null);
		DateTime oEnableDate;
		if (!string.IsNullOrEmpty(sEnableDate) && DateTime.TryParse(sEnableDate, out oEnableDate))
		{
			if (bUseLocalTime)
			{
				oEnableDate = oEnableDate.ToUniversalTime();
			}

			if (DateTime.UtcNow < oEnableDate)
			{
				return;
			}
		}

		// double check everything is within our limits
		if (DateTime.UtcNow > oEndDate || DateTime.UtcNow > oSoftEndDate) { return; }

		// store off any custom strings
		string sPrefabName = oRawCurrentSales.ExtractValue("PrefabName", string.Empty);
		string sButtonPrefabName = oRawCurrentSales.ExtractValue("ButtonPrefabName", string.Empty);
		bool bRequirePrefab = oRawCurrentSales.ExtractValue("RequireDynamicPrefab", true);
		int nMaxPurchases = oRawCurrentSales.ExtractValue("MaxPurchases", 1);
		Dictionary<string, string> oStringsDict = ExtractStrings(oRawCurrentSales);

		// show the simplified timer?
		bool bShowSimplifiedTimer = oRawCurrentSales.ExtractValue("ShowSimplifiedTimer", true);
		int nSimplifiedTimeMin = oRawCurrentSales.ExtractValue("SimplifiedTimeMin", 24);

		// extract the products from the available list (method dependent)
		Hashtable oProducts = oRawCurrentSales.ExtractValue<Hashtable, Hashtable>("SaleProducts", null);
		if (oProducts == null) { return; }
		List<string> oProductList = ExtractProducts(oProducts);
		if (oProductList == null || oProductList.Count < 1) { return; }

		// if we don't have one, add the initial start for this sale id
		StoredSaleInfo oStoredSaleInfo = GetStoredSaleInfo(sSaleID);
		if (oStoredSaleInfo == null)
		{
			// only store a certain number of sales here, don't store everything
			if (m_oStoredSaleInfoList.Count >= MAX_STORED_SALE_INFOS)
			{
				// Removes enough of the oldest entries to leave room for one more, e.g. 12 stored
				// gives RemoveRange(0, 3) and then 10 after the add.
				m_oStoredSaleInfoList.RemoveRange(0, m_oStoredSaleInfoList.Count - MAX_STORED_SALE_INFOS + 1);
			}
			m_oStoredSaleInfoList.Add(new StoredSaleInfo(sSaleID, oStartDate, oEndDate));
			SaveStoredSaleInfos();
		}

		// finally create the sale info
		m_oCurrentSale = new Sale(sSaleID, sAnalyticsID, 
								  oStartDate, oEndDate,
								  bShowSimplifiedTimer, nSimplifiedTimeMin,
								  nMaxPurchases,
								  sPrefabName, sButtonPrefabName, bRequirePrefab, 
								  oProductList, oStringsDict);

		// finally add the sale as an outside offer to be marked up in the Bank
		bool bShowInBank = oRawCurrentSales.ExtractValue("ShowInBank", true);
		if (bShowInBank)
		{
			// Defaults to the first product, which the count check above guarantees exists.
			string sProductToShowInBank = oRawCurrentSales.ExtractValue("ProductToShowInBank", oProductList[0]);
			// The Bank is given local time while the Sale itself keeps UTC.
			SpecialOfferRes.AddOutsideOffer(IAPManager.instance.getIAPProduct(sProductToShowInBank), true, oEndDate.ToLocalTime());
		}

		// kick off the fetch for the asset bundle
		string sAssetBundleToFetch = m_oCurrentSale.AssetBundleName;
		if (!string.IsNullOrEmpty(sAssetBundleToFetch))
		{
			// Marks the bundle for fetching; GetCurrentAvailableSale withholds the sale until it
			// is fetched when RequireDynamicPrefab is set.
			ZAssetBundleSystem.SetFetch(sAssetBundleToFetch, true);
		}
	}

	//--------------------------------------------------------------------------
	private bool TryGetStartAndEndDates(Hashtable oCurrentSales, string sSaleID, out DateTime oStartDate, out DateTime oEndDate, out DateTime oSoftEndDate)
	{
		oStartDate = DateTime.MinValue;
		oEndDate = DateTime.MinValue;
		oSoftEndDate = DateTime.MinValue;

		// check to see if we have a store record for the sale - use the dates stored there over anything
		StoredSaleInfo oStoredSaleInfo = GetStoredSaleInfo(sSaleID);
		if (oStoredSaleInfo != null)
		{
			oStartDate = oStoredSaleInfo.StartDate;
			oEndDate = oStoredSaleInfo.EndDate;
			// Records hold no soft end date, so a stored sale only ends at its hard end.
			oSoftEndDate = oEndDate; // hard end date is same as soft end
			
			return true;
		}

		Hashtable oDates = oCurrentSales.ExtractValue<Hashtable, Hashtable>("Dates", null);
		if (oDates == null) { return false; }

		bool bValid = false;
		string sMethod = oDates.ExtractValue<Hashtable, string>("Method", null);
		Hashtable oData = oDates.ExtractValue<Hashtable, Hashtable>("Data", null);
		if (oData == null) { return false; }
		switch (sMethod)
		{
		case "StartAndEndDates":
			bValid = TryGetStartAndEndDates_StartAndEndDateMethod(oData, out oStartDate, out oEndDate);
			break;

		case "DurationAndHardEndDate":
			bValid = TryGetStartAndEndDates_DurationAndHardEndDateMethod(oData, out oStartDate, out oEndDate);
			break;
		}
		if (!bValid)
		{
			return false;
		}

		string sSoftEndDate = oData.ExtractValue("SoftEndDate", string.Empty);
		// A missing or unparseable soft end falls back to the hard end, so it never blocks on its
		// own.
		if (string.IsNullOrEmpty(sSoftEndDate) || !DateTime.TryParse(sSoftEndDate, out oSoftEndDate))
		{
			oSoftEndDate = oEndDate;
		}

		return true;
	}

	//--------------------------------------------------------------------------
	// this method attempts to extract the start and end date via the StartAndEndDate method
	private bool TryGetStartAndEndDates_StartAndEndDateMethod(Hashtable oData, out DateTime oStartDate, out DateTime oEndDate)
	{
		oStartDate = DateTime.MinValue;
		oEndDate = DateTime.MinValue;

		string sStartDate = oData.ExtractValue("StartDate", string.Empty);
		string sEndDate = oData.ExtractValue("EndDate", string.Empty);

		if (!DateTime.TryParse(sStartDate, out oStartDate) ||
			!DateTime.TryParse(sEndDate, out oEndDate))
		{
			return false;
		}
		return true;
	}

	//--------------------------------------------------------------------------
	// this method attempts to extract the start and end data via the DurationAndHardEndDate method
	private bool TryGetStartAndEndDates_DurationAndHardEndDateMethod(Hashtable oData, out DateTime oStartDate, out DateTime oEndDate)
	{
		oStartDate = DateTime.MinValue;
		oEndDate = DateTime.MinValue;

		// A missing duration reads as -1 and is rejected; zero is accepted and ends the sale
		// immediately.
		int nDurationHours = oData.ExtractValue("DurationHours", -1);
		if (nDurationHours < 0)
		{
			return false;
		}

		DateTime oHardEndTime;
		string sHardEndDate = oData.ExtractValue("HardEndDate", string.Empty);
		if (!DateTime.TryParse(sHardEndDate, out oHardEndTime))
		{
			return false;
		}

		// Start is "now", which is only stable because the first result is saved in a stored
		// record.
		oStartDate = DateTime.UtcNow;
		oEndDate = DateTime.UtcNow.AddHours(nDurationHours);

		// the end date cannot exceed the hard end date, so cap off if it's greater than
		if (oEndDate > oHardEndTime)
		{
			oEndDate = oHardEndTime;
		}
		return true;
	}

	//--------------------------------------------------------------------------
	// this method is used to extract products from the config
	public static List<string> ExtractProducts(Hashtable oProductsObject)
	{
		string sMethod = oProductsObject.ExtractValue<Hashtable, string>("Method", null);
		Hashtable oData = oProductsObject.ExtractValue<Hashtable, Hashtable>("Data", null);
		if (oData == null) { return null; }

		switch (sMethod)
		{
		case "ProductList":
			return ExtractProducts_ProductList(oData);

		case "Upsell":
			return ExtractProducts_Upsell(oData);
		}
		return null;
	}

	//--------------------------------------------------------------------------
	private static List<string> ExtractProducts_ProductList(Hashtable oData)
	{
		var oProductList = new List<string>();

		ArrayList oProducts = oData.ExtractValue<Hashtable, ArrayList>("Products", null);
		if (oProducts != null)
		{
			for (int i = 0; i < oProducts.Count; i++)
			{
				string sProductID = oProducts[i] as string;
				if (sProductID != null)
				{
					IAPManager.zIAPProduct oProduct = IAPManager.instance.getIAPProduct(sProductID);
					// Ids the IAP manager does not know are dropped silently.
					if (oProduct == null) { continue; }
					oProductList.Add(sProductID);
				}
			}
		}
		return oProductList;
	}

	//--------------------------------------------------------------------------
	private static List<string> ExtractProducts_Upsell(Hashtable oData)
	{
		// extract all the data we need
		double fUpsellAmount = 0;
		if (!oData.TryExtractValue("UpsellAmount", out fUpsellAmount)) { return null; }

		// product price distance is optional and will default to zero
		double fProductPriceDistance = 0;
		oData.TryExtractValue("ProductPriceDistance", out fProductPriceDistance);

		int nNumberOfProducts = oData.ExtractValue("NumberOfProducts", 1);
		if (nNumberOfProducts < 1) { return null; }

		string sSortOrder = oData.ExtractValue("SortOrder", "Ascending");
		bool bAscending = sSortOrder == "Ascending" ? true : false;

		ArrayList oAvailableProducts = oData.ExtractValue<Hashtable, ArrayList>("AvailableProducts", null);
		if (oAvailableProducts == null) { return null; }

		// determine the upsell price of the active product
		int nAdjustedUserSpend = Mathf.RoundToInt(zCurrentUser.instance.getFloat("HighestAmountSpent", 0f, UserDataStore.LocalAndServer) * 100);
		int nUpsellPrice = nAdjustedUserSpend + (int)(fUpsellAmount * 100.0);

		// convert all the available sale products to IAPManager.zIAPProduct
		List<IAPManager.zIAPProduct> oAvailableSaleProducts = new List<IAPManager.zIAPProduct>();
		for (int i = 0; i < oAvailableProducts.Count; i++)
		{
			IAPManager.zIAPProduct oProduct = IAPManager.instance.getIAPProduct(oAvailableProducts[i] as string);
			if (oProduct != null)
			{
				oAvailableSaleProducts.Add(oProduct);
			}
		}

		// sort the available sale products by their price (note: sort by product price in cents)
		oAvailableSaleProducts.Sort(delegate(IAPManager.zIAPProduct a, IAPManager.zIAPProduct b)
			{
				// Ascending by price in cents; later index searches rely on this order.
				return a.priceCents - b.priceCents;
			});

		// find the starting position from the upsell price
		int nStartIndex = FindMostAppropriateProductForPrice(oAvailableSaleProducts, nUpsellPrice, 0);
		// Only fails when no available product was found.
		if (nStartIndex < 0) { return null; }

		// we have the starting product index, we can now grab a distribution of products on either side
		List<IAPManager.zIAPProduct> oUpsellProducts = new List<IAPManager.zIAPProduct>();

		oUpsellProducts.Add(oAvailableSaleProducts[nStartIndex]); // add in our starting index

		int nPriceDistance = (int)(fProductPriceDistance * 100.0);
		// Fills higher-priced products first, then lower ones; each call stops once the list holds
		// NumberOfProducts.
		AddUpsellProducts(oUpsellProducts, oAvailableSaleProducts, nStartIndex, nNumberOfProducts, nPriceDistance, true);
		AddUpsellProducts(oUpsellProducts, oAvailableSaleProducts, nStartIndex, nNumberOfProducts, -nPriceDistance, false);

		// If the sorted list cannot supply exactly the requested number of products on either
		// side, no sale is built.
		if (oUpsellProducts.Count != nNumberOfProducts)
		{
			return null;
		}

		// do the final sort
		if (bAscending)
		{
			oUpsellProducts.Sort(delegate(IAPManager.zIAPProduct a, IAPManager.zIAPProduct b)
				{
					return a.priceCents - b.priceCents;
				});
		}
		else
		{
			oUpsellProducts.Sort(delegate(IAPManager.zIAPProduct a, IAPManager.zIAPProduct b)
				{
					return b.priceCents - a.priceCents;
				});
		}

		// and finally create the array for returning
		List<string> oNames = new List<string>();
		for (int i = 0; i < oUpsellProducts.Count; i++)
		{
			oNames.Add(oUpsellProducts[i].m_Identifier);
		}

		return oNames;
	}

	//--------------------------------------------------------------------------
	// used to add upsell products in a direction
	static private void AddUpsellProducts(List<IAPManager.zIAPProduct> oUpsellProducts, List<IAPManager.zIAPProduct> oAvailableSaleProducts, int nProductStartIndex,
										  int nNumberOfProducts, int nPriceDistance, bool bForward)
	{
		int nCurrentProductIndex = nProductStartIndex;
		// Each next pick is searched relative to the last picked product's price plus the
		// distance, not the start price.
		int nCurrentPrice = oAvailableSaleProducts[nProductStartIndex].priceCents + nPriceDistance;

		// Starts at the current list size so products already added count toward the target.
		for (int i = oUpsellProducts.Count; i < nNumberOfProducts; i++)
		{
			// find the next starting product
			int nStartIndex = nCurrentProductIndex + (bForward ? 1 : -1);

			// The search begins one step past the current index, so a product is never picked
			// twice in one direction.
			nCurrentProductIndex = FindMostAppropriateProductForPrice(oAvailableSaleProducts, nCurrentPrice, nStartIndex, bForward);
			if (nCurrentProductIndex < 0)
			{
				break;
			}

			oUpsellProducts.Add(oAvailableSaleProducts[nCurrentProductIndex]);

			// recalc the next price based on the price distance
			nCurrentPrice = oAvailableSaleProducts[nCurrentProductIndex].priceCents + nPriceDistance;
		}
	}
	
	//--------------------------------------------------------------------------
	// the incoming product list is sorted and we look for the closest index matching the price
	static private int FindMostAppropriateProductForPrice(List<IAPManager.zIAPProduct> oProducts, int nPrice, int nStartIndex, bool bForward = true)
	{
		// make sure we stay within bounds
		if (nStartIndex < 0 || nStartIndex >= oProducts.Count)
		{
			return -1;
		}

		int nIndex = nStartIndex;
		if (bForward)
		{

			// Forward: keeps the highest index priced at or below nPrice, otherwise stays on
			// nStartIndex even if it costs more.
			for (int i = nStartIndex + 1; i < oProducts.Count; i++)
			{
				if (oProducts[i].priceCents <= nPrice)
				{
					nIndex = i;
				}
			}
		}
		else
		{
			// Backward: keeps the lowest index priced at or above nPrice, otherwise stays on
			// nStartIndex.
			for (int i = nStartIndex - 1; i >= 0; i--)
			{
				if (oProducts[i].priceCents >= nPrice)
				{
					nIndex = i;
				}
			}
		}
		return nIndex;
	}

	//--------------------------------------------------------------------------
	private Dictionary<string, string> ExtractStrings(Hashtable oCurrentSales)
	{
		var oStrings = new Dictionary<string, string>();

		var oPrefabStrings = oCurrentSales.ExtractValue<Hashtable, ArrayList>("PrefabStrings", null);
		if (oPrefabStrings != null)
		{
			string sLanguageKey = GetLanguageKey();
			
			for (int i = 0; i < oPrefabStrings.Count; i++)
			{
				var oPrefabString = oPrefabStrings[i] as Hashtable;
				if (oPrefabString != null)
				{
					string sStringID = oPrefabString.ExtractValue("StringID", string.Empty);
					if (!string.IsNullOrEmpty(sStringID))
					{
						var oNewString = oPrefabString.ExtractValue<Hashtable, Hashtable>("NewString", null);
						if (oNewString != null)
						{
							string sText = ExtractText(oNewString, sLanguageKey);
							if (!string.IsNullOrEmpty(sText))
							{
								// A later entry with the same StringID overwrites an earlier one;
								// entries without text are skipped.
								oStrings[sStringID] = sText;
							}
						}
					}
				}
			}
		}
		return oStrings;
	}

	//--------------------------------------------------------------------------
	private string GetLanguageKey()
	{
		string sLanguageKey = null;
		zApplication.instance.languages.TryGetValue(zApplication.instance.languageCode, out sLanguageKey);
		return sLanguageKey;
	}

	//--------------------------------------------------------------------------
	private string ExtractText(Hashtable oHashtable, string sLanguageKey)
	{
		string sText = oHashtable.ExtractValue(sLanguageKey, string.Empty);
		// Falls back to English text when the language key is missing or has no entry.
		if (string.IsNullOrEmpty(sText) && sLanguageKey != DEFAULT_LANGUAGE)
		{
			sText = oHashtable.ExtractValue(DEFAULT_LANGUAGE, string.Empty);
		}
		return sText;
	}

	//------------------------------------------------------------------------------------------------------------------
	private StoredSaleInfo GetStoredSaleInfo(string sSaleID)
	{
		for (int i = 0; i < m_oStoredSaleInfoList.Count; i++)
		{
			if (m_oStoredSaleInfoList[i].SaleID == sSaleID)
			{
				return m_oStoredSaleInfoList[i];
			}
		}
		return null;
	}

	//------------------------------------------------------------------------------------------------------------------
	private void LoadStoredSaleInfos()
	{
		m_oStoredSaleInfoList = LoadStoredSaleInfos(zCurrentUser.instance);
	}
	//--------------------------------------------------------------------------
	private List<StoredSaleInfo> LoadStoredSaleInfos(zUser oUser)
	{
		var oStoredSaleInfoList = new List<StoredSaleInfo>();

		string sStoredSales = oUser.getString(DYNAMIC_SALES_STORED_SALE_INFO_KEY, string.Empty, UserDataStore.LocalAndServer);
		if (!string.IsNullOrEmpty(sStoredSales))
		{
			var oStoredSalesArrayList = ZMiniJSON.Decode(sStoredSales, ZMiniJSON.EJSONNumberDecoding.eDecodeAsDouble) as ArrayList;
			if (oStoredSalesArrayList != null)
			{
				for (int i = 0; i < oStoredSalesArrayList.Count; i++)
				{
					Hashtable oHashtable = oStoredSalesArrayList[i] as Hashtable;
					if (oHashtable != null)
					{
						oStoredSaleInfoList.Add(new StoredSaleInfo(oHashtable));
					}
				}
			}
		}
		return oStoredSaleInfoList;
	}
		
	//--------------------------------------------------------------------------
	public void MergeStoredSaleInfos(zUser localUser, zUser fromParse)
	{
    }
			
	//--------------------------------------------------------------------------
	private void SaveStoredSaleInfos()
	{
		SerializeStoredSaleInfos();

		// it will be saved back to local
		zCurrentUser.instance.save(UserDataStore.Local);
    }

	//--------------------------------------------------------------------------
	private void SerializeStoredSaleInfos()
	{
		// An empty list is not written, so the previously saved value is left in place.
		if (m_oStoredSaleInfoList.Count > 0)
		{
			var oArray = new ArrayList();
			for (int i = 0; i < m_oStoredSaleInfoList.Count; i++)
			{
				oArray.Add(m_oStoredSaleInfoList[i].Serialize());
			}

			zCurrentUser.instance.setString(DYNAMIC_SALES_STORED_SALE_INFO_KEY, ZMiniJSON.Encode(oArray, false), UserDataStore.Local);
		}
	}
}
