using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The outfits the chef shop sells (data in Resources/ChefShop/ChefShopManager): each with its coin
/// product, the daily coin bonus and extra hearts owning it gives, and its colour variations.
/// </summary>
public class ChefShopManager : ScriptableObject
{
	public const int DEFAULT_OUTFIT_IDENTIFIER = 0;
	const string RESOURCE_PATH = "ChefShop/ChefShopManager";

	[System.Serializable]
	public class ChefOutfit
	{
		[System.Serializable]
		public class Variation
		{
			public string m_ChefOutfitPrefabName;
			public string m_HatPrefabName;
			public string m_FriendOutfitPrefabName;
			public Color m_Color = Color.white;
		}

		public string m_Name;
		public int m_Identifier;
		public string m_DisplayName;
		public string m_CoinProductIdentifier;
		public int DailyBonus;
		public int MaxHearts;
		public List<Variation> m_Variations = new List<Variation>();
	}

	public List<ChefOutfit> m_Outfits = new List<ChefOutfit>();

	static ChefShopManager ms_Get;

	public static ChefShopManager Get
	{
		get
		{
			if (ms_Get == null)
			{
				ms_Get = Resources.Load(RESOURCE_PATH) as ChefShopManager;
			}
			return ms_Get;
		}
	}

	/// <summary>
	/// The outfit a shop slot names.
	/// </summary>
	public ChefOutfit GetOutfit(string sName)
	{
		return m_Outfits.Find(o => o.m_Name == sName);
	}

	public ChefOutfit GetOutfit(int nIdentifier)
	{
		return m_Outfits.Find(o => o.m_Identifier == nIdentifier);
	}

	/// <summary>
	/// Null when the user wears the default outfit or one this shop no longer has.
	/// </summary>
	public ChefOutfit.Variation GetEquippedOutfitVariation(zUser oUser)
	{
		if (oUser == null)
		{
			return null;
		}
		int nOutfit, nVariation;
		zFriendFlixUser.GetEquippedOutfit(oUser, out nOutfit, out nVariation);
		ChefOutfit oOutfit = nOutfit == DEFAULT_OUTFIT_IDENTIFIER ? null : GetOutfit(nOutfit);
		if (oOutfit == null || oOutfit.m_Variations.Count == 0)
		{
			return null;
		}
		return oOutfit.m_Variations[Mathf.Clamp(nVariation, 0, oOutfit.m_Variations.Count - 1)];
	}
}
