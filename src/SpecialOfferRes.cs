using System;
using System.Collections.Generic;

/// <summary>
/// The special offers the bank marks up. Offers from outside the bank's own list (a dynamic
/// sale's product, for one) are added here with the time they end; an offer ends by itself then,
/// and adding the same product again replaces its offer.
/// </summary>
public class SpecialOfferRes
{
	public class OutsideOffer
	{
		public IAPManager.zIAPProduct m_Product;
		public bool m_Highlight;
		public DateTime m_EndDate;
	}

	private static List<OutsideOffer> ms_OutsideOffers = new List<OutsideOffer>();

	/// <summary>
	/// dtEndDate is device local time. A product the store does not know (null) is not offered.
	/// </summary>
	public static void AddOutsideOffer(IAPManager.zIAPProduct oProduct, bool bHighlight, DateTime dtEndDate)
	{
		if (oProduct == null)
		{
			return;
		}
		ms_OutsideOffers.RemoveAll(o => o.m_Product.m_Identifier == oProduct.m_Identifier);
		OutsideOffer oOffer = new OutsideOffer();
		oOffer.m_Product = oProduct;
		oOffer.m_Highlight = bHighlight;
		oOffer.m_EndDate = dtEndDate;
		ms_OutsideOffers.Add(oOffer);
	}

	/// <summary>
	/// The running outside offer for a product, or null; ended offers are dropped.
	/// </summary>
	public static OutsideOffer FindOutsideOffer(string sProductID)
	{
		ms_OutsideOffers.RemoveAll(o => o.m_EndDate <= DateTime.Now);
		return ms_OutsideOffers.Find(o => o.m_Product.m_Identifier == sProductID);
	}
}
