/*
 * Drives IAPManager against the AppStore backend, which answers a purchase unpaid unless
 * MarkNextPurchasePaidForTest has marked the next one for that product. Each test gets a reset
 * engine, a new data folder, a reset store, its own IAPManager from the Resources prefab and a log
 * of every IAPPurchaseEvent. Buy starts a purchase, may cancel it at once, then steps three frames
 * for the store's answer.
 */
using System;
using System.Collections.Generic;
using System.IO;
using AppStoreBackend;
using UnityEngine;
using Xunit;
using Assert = Xunit.Assert;

namespace GameTests
{
	[Collection("Engine")]
	public class StoreTests : IDisposable
	{
		/// <summary>
		/// Counting callbacks lets tests check that the purchase callback fires exactly once.
		/// </summary>
		class Outcome
		{
			public int m_Calls;
			public bool m_Success;
			public int m_TotalCents;
			public IAPManager.PurchaseStatus m_Status;
		}

		IAPManager m_Manager;
		List<IAPPurchaseEvent> m_Events = new List<IAPPurchaseEvent>();

		public StoreTests()
		{
			EngineLoop.Reset();
			Application.persistentDataPath = Path.Combine(Path.GetTempPath(), "store-tests", Guid.NewGuid().ToString("N"));
			AppStore.ResetForTest();
			m_Manager = UnityEngine.Object.Instantiate(Resources.Load<GameObject>("IAPManager")).GetComponent<IAPManager>();
			ZEventSystem.AddListener<IAPPurchaseEvent>(OnPurchase);
		}

		public void Dispose()
		{
			ZEventSystem.RemoveListener<IAPPurchaseEvent>(OnPurchase);
			AppStore.ResetForTest();
			EngineLoop.Reset();
		}

		void OnPurchase(IAPPurchaseEvent e)
		{
			m_Events.Add(e);
		}

		/// <summary>
		/// A cancel happens before any frame is stepped, that is, before the store can answer.
		/// </summary>
		Outcome Buy(string sProduct, bool bCancel = false)
		{
			Outcome oOutcome = new Outcome();
			IAPManager.instance.purchaseIAP(sProduct, (bSuccess, nCents, eStatus) =>
			{
				oOutcome.m_Calls++;
				oOutcome.m_Success = bSuccess;
				oOutcome.m_TotalCents = nCents;
				oOutcome.m_Status = eStatus;
			});
			if (bCancel)
			{
				IAPManager.instance.CancelPurchase(IAPManager.instance.getIAPProduct(sProduct));
			}
			EngineLoop.Step(3);
			return oOutcome;
		}

		[Fact]
		public void APurchaseIsRefusedAsNotPaid()
		{
			Outcome oOutcome = Buy("coins_tier2");

			Assert.Equal(1, oOutcome.m_Calls);
			Assert.False(oOutcome.m_Success);
			Assert.Equal(IAPManager.PurchaseStatus.NotPaid, oOutcome.m_Status);
			Assert.Equal(0, oOutcome.m_TotalCents);
			IAPPurchaseEvent e = Assert.Single(m_Events);
			Assert.Equal(IAPManager.PurchaseStatus.NotPaid, e.Status);
			Assert.Same(m_Manager.getIAPProduct("coins_tier2"), e.Product);
			// An unpaid purchase leaves IAPLastDate unset; only a paid one writes it.
			Assert.Equal(DateTime.MinValue, LocalSaveData.getDate("IAPLastDate", DateTime.MinValue));
		}

		[Fact]
		public void APurchaseMarkedPaidSucceedsOnceAndAddsItsPrice()
		{
			AppStore.MarkNextPurchasePaidForTest("coins_tier2");

			Outcome oPaid = Buy("coins_tier2");
			Outcome oAgain = Buy("coins_tier2");

			Assert.True(oPaid.m_Success);
			Assert.Equal(IAPManager.PurchaseStatus.Success, oPaid.m_Status);
			Assert.Equal(499, oPaid.m_TotalCents);
			Assert.NotNull(m_Events[0].OrderID);
			Assert.NotEqual(DateTime.MinValue, LocalSaveData.getDate("IAPLastDate", DateTime.MinValue));
			Assert.False(oAgain.m_Success);
			Assert.Equal(IAPManager.PurchaseStatus.NotPaid, oAgain.m_Status);
			// The callback's cents is a running total, not this purchase's price. It goes 0 after
			// an unpaid purchase, 499 after the paid coins_tier2, and stays 499 after this unpaid
			// second try. The paid mark covered only one purchase.
			Assert.Equal(499, oAgain.m_TotalCents);
		}

		[Fact]
		public void APurchaseCancelledBeforeTheStoreAnswersIsNotTaken()
		{
			AppStore.MarkNextPurchasePaidForTest("coins_tier1");

			Outcome oCancelled = Buy("coins_tier1", true);

			Assert.False(oCancelled.m_Success);
			Assert.Equal(IAPManager.PurchaseStatus.Cancelled, oCancelled.m_Status);
			// Even though the purchase was marked paid, cancelling it first keeps its price out of
			// the manager's total.
			Assert.Equal(0, m_Manager.totalPurchaseCents);
		}

		[Fact]
		public void ASecondPurchaseWhileOneIsOpenIsRefused()
		{
			Outcome oFirst = new Outcome();
			Outcome oSecond = new Outcome();
			m_Manager.purchaseIAP("coins_tier1", (b, n, s) => { oFirst.m_Calls++; oFirst.m_Status = s; });
			// The second purchase starts while the first is still open, so it is answered Busy.
			// The first still gets its single NotPaid answer.
			m_Manager.purchaseIAP("coins_tier3", (b, n, s) => { oSecond.m_Calls++; oSecond.m_Status = s; });
			EngineLoop.Step(3);

			Assert.Equal(IAPManager.PurchaseStatus.Busy, oSecond.m_Status);
			Assert.Equal(IAPManager.PurchaseStatus.NotPaid, oFirst.m_Status);
			Assert.Equal(1, oFirst.m_Calls);
		}

		[Fact]
		public void ARewardedAdAskedForReportsNone()
		{
			AdSystemGame oAds = new GameObject("Ads").AddComponent<AdSystemGame>();
			int nCalls = 0;
			bool bRewarded = true;
			// A rewarded ad request calls back once with false, and no ad is reported available or
			// playing.
			oAds.ShowRewardedAd("level_end", b => { nCalls++; bRewarded = b; });
			EngineLoop.Step(3);

			Assert.Equal(1, nCalls);
			Assert.False(bRewarded);
			Assert.False(oAds.IsRewardedAdAvailable("level_end"));
			Assert.False(AdSystemGame.IsPlaying());
		}
	}
}
