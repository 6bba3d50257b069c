/*
 * Feeds a sale's remaining time and simplified-timer setting to the day timer.
 */
using System;
using UnityEngine;
using static DynamicSaleSystem;

public class UIDynamicSaleTimer : UIDayTimer
{
	private Sale m_SaleProduct = null;

	public override TimeSpan TimeRemaining()
	{
		if( m_SaleProduct != null )
		{
			return m_SaleProduct.TimeRemaining;
		}

		// MinValue marks that no sale has been set.
		return TimeSpan.MinValue;
	}

	public override bool SimplifiedTimer(int hours)
	{
		// With a minimum of 24 and 30 hours left, the simplified timer is shown.
		return (m_SaleProduct.ShowSimplifiedTimer && hours > m_SaleProduct.SimplifiedTimeMin);
	}

	public void Setup(Sale oSale)
	{
		m_SaleProduct = oSale;
	}
}
