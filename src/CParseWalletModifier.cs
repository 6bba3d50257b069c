using UnityEngine;


public abstract class CParseWalletModifier
{
	public abstract bool Modify( ZParseUser oPUD );
	public abstract void Revert( ZParseUser oPUD );

	public int m_nTotalPurchaseCents {
		get;
		protected set;
	}

	protected CParseWalletModifier()
	{

	}

}

public class CParseWalletModifierEarn : CParseWalletModifier
{
	protected int m_nCoinsToAdd;

	// We cache the CoinBucket table that the modifier gets a hold of when it modifies the Parse user. 
	// When revert is called to undo the Modify process, we use the CoinBucket table to restore the
	// CoinBuckets to what they originally were.
	private string m_sCachedCoinBucketTable;

	public CParseWalletModifierEarn( int nCoinsToAdd )
	{
		m_nCoinsToAdd = nCoinsToAdd;
		m_sCachedCoinBucketTable = null;
	}

	/// <summary>
	/// Always returns true; the coin bucket cache and ModifyInternal run only for a positive
	/// amount.
	/// </summary>
	public override bool Modify( ZParseUser oPUD )
	{
		oPUD.Increment( "Coins", m_nCoinsToAdd );
		if ( m_nCoinsToAdd > 0 )
		{
			m_sCachedCoinBucketTable = zCurrentUser.instance.GetCoinBucketsAsString();
			ModifyInternal( oPUD );
		}
		return true;
	}

	protected virtual void ModifyInternal( ZParseUser oPUD )
	{

	}

	protected virtual void RevertInternal( ZParseUser oPUD )
	{

	}

	public override void Revert( ZParseUser oPUD )
	{
		// Subtracts the same amount added in Modify, so a Revert after a failed or skipped Modify
		// still changes Coins.
		oPUD.Increment( "Coins", -m_nCoinsToAdd );
		// The cache stays null when Modify added zero or less, so the buckets are left alone then.
		if ( !string.IsNullOrEmpty( m_sCachedCoinBucketTable ) )
		{
			zCurrentUser.instance.SetCoinBucketsFromString( m_sCachedCoinBucketTable );
		}
		RevertInternal( oPUD );
	}
}

public class CParseWalletModifierSpend : CParseWalletModifier
{
	protected int m_nCoinsToRemove {
		get;
		private set;
	}

	protected bool m_bFailedBecauseOfInsufficientFunds;

	// We cache the CoinBucket table that the modifier gets a hold of when it modifies the Parse user. 
	// When revert is called to undo the Modify process, we use the CoinBucket table to restore the
	// CoinBuckets to what they originally were.
	protected string m_sCachedCoinBucketTable;


	public CParseWalletModifierSpend( int nCoinsToRemove )
	{
		m_nCoinsToRemove = nCoinsToRemove;
		m_nTotalPurchaseCents = 0;
		m_sCachedCoinBucketTable = null;
	}




	public override bool Modify( ZParseUser oPUD ) 
	{
		int nCoins = 0;
		// A missing or unreadable Coins value fails without setting the insufficient funds flag.
		if ( oPUD.TryGetInt( "Coins", out nCoins ) )
		{
			if ( nCoins >= m_nCoinsToRemove ) 
			{
				// PreModifyInternal runs before the balance changes, ModifyInternal after.
				PreModifyInternal( oPUD );
				oPUD.Increment( "Coins", -m_nCoinsToRemove );
				if ( m_nCoinsToRemove > 0 )   // Only cache in the CoinBuckets when CoinsToRemove is greater than zero  
				{
					// The table must be cached before SpendCoins changes the buckets, or Revert
					// would restore the spent state.
					m_sCachedCoinBucketTable = zCurrentUser.instance.GetCoinBucketsAsString();
					m_nTotalPurchaseCents = zCurrentUser.instance.SpendCoins( m_nCoinsToRemove );
				}
				ModifyInternal( oPUD );
				return true;
			}
			else
			{
				m_bFailedBecauseOfInsufficientFunds = true;
			}
		}
		return false;
	}
	/// <summary>
	/// Revert does not check that Modify succeeded; calling it after a failure would add coins.
	/// </summary>
	public override void Revert( ZParseUser oPUD ) 
	{
		PreRevertInternal( oPUD );
		oPUD.Increment( "Coins", m_nCoinsToRemove );
		if ( !string.IsNullOrEmpty( m_sCachedCoinBucketTable ) )
		{
			zCurrentUser.instance.SetCoinBucketsFromString( m_sCachedCoinBucketTable );
		}
		RevertInternal( oPUD );
	}

	public bool FailedBecauseOfInsufficientFunds()
	{
		return m_bFailedBecauseOfInsufficientFunds;
	}

	protected virtual void PreModifyInternal( ZParseUser oPUD )
	{

	}

	protected virtual void ModifyInternal( ZParseUser oPUD )
	{

	}

	protected virtual void PreRevertInternal( ZParseUser oPUD )
	{

	}

	protected virtual void RevertInternal( ZParseUser oPUD )
	{

	}


}
