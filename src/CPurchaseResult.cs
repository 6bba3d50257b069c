/// <summary>
/// The outcome of a coin purchase, filled in by CoinPurchaseProducts.tryPurchaseProductCR.
/// </summary>
public class CPurchaseResult
{
	public enum EResult
	{
		Success,
		Failed,
		NotEnoughCoins,
		NotLoggedIn,
		UnknownProduct,
	}

	public EResult m_oPurchaseResult = EResult.Failed;
}
