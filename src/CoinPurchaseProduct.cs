/// <summary>
/// Something sold for coins: its price, and for a discounted one the price before the discount.
/// </summary>
[System.Serializable]
public class CoinPurchaseProduct
{
	public string m_ID;
	public int m_Cost;
	public int m_OriginalCost;

	public string ID
	{
		get { return m_ID; }
	}

	public int Cost
	{
		get { return m_Cost; }
	}

	public int OriginalCost
	{
		get { return m_OriginalCost > 0 ? m_OriginalCost : m_Cost; }
	}

	public bool IsDiscounted
	{
		get { return OriginalCost > Cost; }
	}
}
