using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;

/// <summary>
/// The player's side of the game's social and reward rules: gifts and how they are accepted, lives
/// and the outfits that raise them, quests, the app requests friends sent, and the pushes that tell
/// friends of a gift. The component gives coroutines a home; the rules themselves are static.
/// </summary>
public class zFriendFlixUser : MonoBehaviour
{
	/// <summary>
	/// Also parsed by name from settings and event data. The powerups are the ones with an
	/// inventory in PowerupInventoryEvent.
	/// </summary>
	public enum GiftTypes
	{
		invalid,
		Coins,
		Heart,
		UnlimitedHeart,
		UnlimitedHeartSeconds,
		BeatPuzzle,
		OfferPuzzleHelp,
		Hammer,
		Mixer,
		DoubleSpatula,
		ExtraMoves,
	}

	public enum GiftSendMode
	{
		Request,
		Send,
	}

	const string OWNED_OUTFITS_KEY = "OwnedOutfits";
	const string OWNED_OUTFIT_VALUES_KEY = "OwnedOutfitPurchasedValues";
	const string EQUIPPED_OUTFIT_KEY = "EquippedOutfit";
	const string EQUIPPED_VARIATION_KEY = "EquippedOutfitVariation";

	public static zFriendFlixUser instance { get; private set; }

	public static int lastCompletedLevelIndex = -1;

	static List<Dictionary<string, object>> ms_ReceivedRequests = new List<Dictionary<string, object>>();
	static List<AppRequest> ms_AppRequests = new List<AppRequest>();

	void Awake()
	{
		instance = this;
		// A new session has been handed no requests yet.
		ms_ReceivedRequests.Clear();
		ms_AppRequests.Clear();
	}

	void OnDestroy()
	{
		if (instance == this)
		{
			instance = null;
		}
	}

	/// <summary>
	/// invalid for a name that is no gift type.
	/// </summary>
	public GiftTypes getGiftType(string sName)
	{
		if (!string.IsNullOrEmpty(sName))
		{
			foreach (GiftTypes eType in Enum.GetValues(typeof(GiftTypes)))
			{
				if (string.Equals(eType.ToString(), sName.Trim(), StringComparison.OrdinalIgnoreCase))
				{
					return eType;
				}
			}
		}
		return GiftTypes.invalid;
	}

	public static string getKeyForGiftType(GiftTypes eType)
	{
		return "Gift_" + eType;
	}

	#region Gifts

	/// <summary>
	/// Gives the player a gift. With acceptDialog the gift goes to the UI's gift queue, which shows it
	/// and accepts it (without the dialog) when the player collects it; with no UI it is accepted at
	/// once. Returns false for gifts that are no goods (requests, invalid).
	/// </summary>
	public static bool acceptGift(GiftTypes eType, int nQuantity, bool acceptDialog, string completeLoggingDescription = "Gift")
	{
		if (acceptDialog && UIGlobal.instance != null)
		{
			UIGlobal.instance.EnqueueGift(new GiftParameters(eType, nQuantity, "#Gift_Received_Title", completeLoggingDescription));
			return true;
		}

		switch (eType)
		{
			case GiftTypes.Coins:
				EarnCoins(nQuantity, completeLoggingDescription);
				break;
			case GiftTypes.Heart:
				StandardLife().AddLives(nQuantity);
				break;
			case GiftTypes.UnlimitedHeart:
				StandardLife().AddUnlimitedTime(TimeSpan.FromHours(nQuantity));
				break;
			case GiftTypes.UnlimitedHeartSeconds:
				StandardLife().AddUnlimitedTime(TimeSpan.FromSeconds(nQuantity));
				break;
			default:
				PowerupInventoryEvent.Inventory oInventory = PowerupInventoryEvent.instance.getInv(eType, false);
				if (oInventory == null)
				{
					Debug.Log("Gift " + eType + " x" + nQuantity + " (" + completeLoggingDescription + ") is nothing to keep");
					return false;
				}
				oInventory.gifted(nQuantity, completeLoggingDescription);
				break;
		}
		Debug.Log("Gift accepted: " + eType + " x" + nQuantity + " (" + completeLoggingDescription + ")");
		return true;
	}

	// Lives are kept in the saved data, so a gift lands even before the game's progress exists.
	static ProgressTracking.Life StandardLife()
	{
		Game oGame = Game.Get;
		return oGame != null && oGame.progressTracking != null
			? oGame.progressTracking.GetLife(ProgressTracking.LifeType.LifeType_Standard)
			: new ProgressTracking.Life(ProgressTracking.LifeType.LifeType_Standard);
	}

	/// <summary>
	/// Free coins go into the player's Parse wallet through the earn modifier and are saved with the
	/// next back-end save; they cost nothing, so their bucket has no cents.
	/// </summary>
	static void EarnCoins(int nCoins, string sDescription)
	{
		ZParseUser oUser = CParseWrapper.User;
		if (oUser == null)
		{
			// Without a login the coins wait in the saved data and go to the wallet after the next one.
			zCurrentUser.instance.setInt("PendingGiftCoins", zCurrentUser.instance.getInt("PendingGiftCoins", 0, UserDataStore.Local) + nCoins, UserDataStore.Local);
			zCurrentUser.instance.save(UserDataStore.Local);
			return;
		}
		new CParseWalletModifierEarn(nCoins).Modify(oUser);
		zCurrentUser.instance.AddCoinBucket(nCoins, 0);
		zCurrentUser.instance.save(UserDataStore.LocalAndServer);
	}

	/// <summary>
	/// Moves coins gifted while logged out into the wallet.
	/// </summary>
	public static void ApplyPendingGiftCoins()
	{
		int nPending = zCurrentUser.instance.getInt("PendingGiftCoins", 0, UserDataStore.Local);
		if (nPending > 0 && CParseWrapper.User != null)
		{
			zCurrentUser.instance.deleteKey("PendingGiftCoins", UserDataStore.Local);
			EarnCoins(nPending, "PendingGiftCoins");
		}
	}

	#endregion

	#region Requests and pushes

	public static List<Dictionary<string, object>> receivedRequests
	{
		get { return ms_ReceivedRequests; }
	}

	public static List<AppRequest> appRequests
	{
		get { return ms_AppRequests; }
	}

	/// <summary>
	/// Each request becomes an AppRequest from its friend; a Facebook request (it has an id) already
	/// known is not added twice.
	/// </summary>
	public static void AddReceivedRequests(List<Dictionary<string, object>> oRequests)
	{
		ms_ReceivedRequests.AddRange(oRequests);
		foreach (Dictionary<string, object> oRequest in oRequests)
		{
			AppRequest oAppRequest = new AppRequest(oRequest, null);
			if (oAppRequest.m_ID != null && ms_AppRequests.Exists(r => r.m_ID == oAppRequest.m_ID))
			{
				continue;
			}
			oAppRequest.m_From = zFriendFlixFriendDataManager.CreateUser(oAppRequest.m_FromID, null, null, false);
			ms_AppRequests.Add(oAppRequest);
		}
	}

	/// <summary>
	/// The back end hands each message over once, so removing it is local; a Facebook request waits
	/// there until it is deleted.
	/// </summary>
	public static void removeAppRequests(List<AppRequest> oRequests)
	{
		if (oRequests == null)
		{
			return;
		}
		foreach (AppRequest oRequest in oRequests)
		{
			ms_AppRequests.Remove(oRequest);
			if (oRequest.m_ID != null)
			{
				ZFacebook.DeleteAppRequest(oRequest.m_ID);
			}
		}
	}

	/// <summary>
	/// Asks the back end to push the gift's notification to the friends, with the template the push
	/// manager holds for this gift and mode. A sent gift that requires a request pushes only when it
	/// answers one.
	/// </summary>
	public static void SendPushNotificationForGift(GiftTypes eType, GiftSendMode eMode, bool bWasRequested, List<string> oFacebookIDs, object oData = null)
	{
		PushNotificationManager.GiftPushNotificationLink oLink = PushNotificationManager.FindNotificationForGift(eType);
		if (oLink == null || oFacebookIDs == null || oFacebookIDs.Count == 0)
		{
			return;
		}
		if (eMode == GiftSendMode.Send && oLink.m_RequireRequestForSend && !bWasRequested)
		{
			return;
		}
		int nTemplate = eMode == GiftSendMode.Request ? oLink.m_RequestTemplateID : oLink.m_SendTemplateID;
		if (nTemplate < 0)
		{
			return;
		}
		Hashtable oParams = new Hashtable();
		oParams["FacebookIDs"] = new ArrayList(oFacebookIDs);
		oParams["TemplateID"] = nTemplate;
		oParams["GiftType"] = eType.ToString();
		oParams["Mode"] = eMode.ToString();
		oParams["From"] = zCurrentUser.instance.getString(zUser.data.FacebookId);
		if (oData != null)
		{
			oParams["Data"] = oData;
		}
		CParseWrapper.QueueCloudCall("sendPushForGift", oParams, 1, null, null);
	}

	#endregion

	#region Quests

	/// <summary>
	/// When the next quest opens, in local time: "QuestWaitHours" after the last one was finished
	/// ("LastQuestCompletedDate"); MinValue before any quest.
	/// </summary>
	public static DateTime getQuestNextTime(zUser oUser)
	{
		string sLast = oUser.getString("LastQuestCompletedDate", string.Empty, UserDataStore.LocalAndServer);
		DateTime oLast;
		if (string.IsNullOrEmpty(sLast) || !DateTime.TryParse(sLast, CultureInfo.InvariantCulture, DateTimeStyles.RoundtripKind, out oLast))
		{
			return DateTime.MinValue;
		}
		return oLast.ToLocalTime().AddHours(Config.getValue("QuestWaitHours", 24));
	}

	#endregion

	#region Purchases

	/// <summary>
	/// Books a real-money purchase against the player: the largest single spend, the total, and the
	/// time of the last purchase. fExtraDollars is spend counted outside the purchase's cents.
	/// </summary>
	public static void DoIAPPurchase(IAPManager.zIAPProduct oProduct, int nTotalPurchaseCents, float fExtraDollars)
	{
		zCurrentUser oUser = zCurrentUser.instance;
		// nTotalPurchaseCents is the running total of every purchase; the spend booked is this product's price.
		float fDollars = (oProduct != null ? oProduct.priceCents : 0) / 100f + fExtraDollars;
		if (fDollars > oUser.getFloat("HighestAmountSpent", 0f, UserDataStore.LocalAndServer))
		{
			oUser.setFloat("HighestAmountSpent", fDollars, UserDataStore.LocalAndServer);
		}
		oUser.setFloat("TotalAmountSpent", oUser.getFloat("TotalAmountSpent", 0f, UserDataStore.LocalAndServer) + fDollars, UserDataStore.LocalAndServer);
		oUser.save(UserDataStore.LocalAndServer);
		LocalSaveData.setDate("IAPLastDate", DateTime.Now, FBUtil.GetDateFormat());
		LocalSaveData.save();
		Debug.Log("Purchase booked: " + (oProduct != null ? oProduct.m_Identifier : "?") + " for " + nTotalPurchaseCents + " cents");
	}

	#endregion

	#region Lives and outfits

	public static int BaseLives
	{
		get { return Config.getValue("BaseLives", 5); }
	}

	/// <summary>
	/// The base lives plus the extra hearts of every outfit the player owns.
	/// </summary>
	public static int MaxLives
	{
		get
		{
			int nLives = BaseLives;
			List<int> oOwned = zCurrentUser.instance.getListInt(OWNED_OUTFITS_KEY, UserDataStore.LocalAndServer);
			if (oOwned != null && ChefShopManager.Get != null)
			{
				foreach (int nOutfit in oOwned)
				{
					ChefShopManager.ChefOutfit oOutfit = ChefShopManager.Get.GetOutfit(nOutfit);
					if (oOutfit != null)
					{
						nLives += oOutfit.MaxHearts;
					}
				}
			}
			return nLives;
		}
	}

	/// <summary>
	/// The daily coins the owned outfits give: the bonus each had when bought.
	/// </summary>
	public static int GetDailyCoinBonus(zUser oUser)
	{
		int nBonus = 0;
		foreach (KeyValuePair<int, int> kv in GetOutfitValues(oUser))
		{
			nBonus += kv.Value;
		}
		return nBonus;
	}

	public static bool OwnsChefOutfit(zUser oUser, int nOutfit)
	{
		List<int> oOwned = oUser.getListInt(OWNED_OUTFITS_KEY, UserDataStore.LocalAndServer);
		return oOwned != null && oOwned.Contains(nOutfit);
	}

	/// <summary>
	/// -1 for both when nothing is equipped.
	/// </summary>
	public static void GetEquippedOutfit(zUser oUser, out int nOutfit, out int nVariation)
	{
		nOutfit = oUser.getInt(EQUIPPED_OUTFIT_KEY, -1, UserDataStore.LocalAndServer);
		nVariation = oUser.getInt(EQUIPPED_VARIATION_KEY, -1, UserDataStore.LocalAndServer);
	}

	/// <summary>
	/// Only the default outfit and owned ones can be worn.
	/// </summary>
	public static bool EquipChefOutfit(zUser oUser, int nOutfit, int nVariation)
	{
		if (nOutfit != ChefShopManager.DEFAULT_OUTFIT_IDENTIFIER && !OwnsChefOutfit(oUser, nOutfit))
		{
			return false;
		}
		oUser.setInt(EQUIPPED_OUTFIT_KEY, nOutfit, UserDataStore.LocalAndServer);
		oUser.setInt(EQUIPPED_VARIATION_KEY, Mathf.Max(0, nVariation), UserDataStore.LocalAndServer);
		oUser.save(UserDataStore.LocalAndServer);
		return true;
	}

	/// <summary>
	/// False when the outfit is owned already.
	/// </summary>
	public static bool AddChefOutfit(zUser oUser, int nOutfit, int nDailyCoinBonus)
	{
		if (OwnsChefOutfit(oUser, nOutfit))
		{
			return false;
		}
		List<int> oOwned = oUser.getListInt(OWNED_OUTFITS_KEY, UserDataStore.LocalAndServer) ?? new List<int>();
		oOwned.Add(nOutfit);
		oUser.setListInt(OWNED_OUTFITS_KEY, oOwned, UserDataStore.LocalAndServer);

		Dictionary<int, int> oValues = GetOutfitValues(oUser);
		oValues[nOutfit] = nDailyCoinBonus;
		List<string> oPairs = new List<string>();
		foreach (KeyValuePair<int, int> kv in oValues)
		{
			oPairs.Add(kv.Key.ToString(CultureInfo.InvariantCulture) + ":" + kv.Value.ToString(CultureInfo.InvariantCulture));
		}
		oUser.setString(OWNED_OUTFIT_VALUES_KEY, string.Join(",", oPairs.ToArray()), UserDataStore.LocalAndServer);
		return true;
	}

	// "outfit:bonus,outfit:bonus" for the owned outfits.
	static Dictionary<int, int> GetOutfitValues(zUser oUser)
	{
		Dictionary<int, int> oValues = new Dictionary<int, int>();
		string sValues = oUser.getString(OWNED_OUTFIT_VALUES_KEY, string.Empty, UserDataStore.LocalAndServer);
		foreach (string sPair in sValues.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries))
		{
			string[] oParts = sPair.Split(':');
			int nOutfit, nBonus;
			if (oParts.Length == 2 && int.TryParse(oParts[0], NumberStyles.Integer, CultureInfo.InvariantCulture, out nOutfit) && int.TryParse(oParts[1], NumberStyles.Integer, CultureInfo.InvariantCulture, out nBonus))
			{
				oValues[nOutfit] = nBonus;
			}
		}
		return oValues;
	}

	/// <summary>
	/// A head can be built from a saved head texture or a chosen guest head.
	/// </summary>
	public static bool isHeadTextureReadyForUse(zUser oUser)
	{
		return oUser != null && (oUser.hasKey("HeadTexture", UserDataStore.Local) || oUser.hasKey("GuestHeadName", UserDataStore.LocalAndServer));
	}

	#endregion
}
