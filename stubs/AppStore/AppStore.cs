// Stands in for the device's app store (the billing service a purchase goes through). No payment
// can be made here: a purchase is answered on the next frame as not paid, or as cancelled when the
// game cancels it first. Only a test's own call to MarkNextPurchasePaidForTest lets one purchase
// of a product through as paid; no run, setting or start calls it.
using System.Collections.Generic;

namespace AppStoreBackend
{
	public static class AppStore
	{
		public enum Answer
		{
			Waiting,
			Paid,
			NotPaid,
			Cancelled
		}

		public class Transaction
		{
			internal Transaction(string sProductId, int nFrame)
			{
				ProductId = sProductId;
				m_nAnswerFrame = nFrame;
			}

			internal readonly int m_nAnswerFrame;

			public string ProductId { get; private set; }
			public string OrderId { get; internal set; }
			public Answer answer { get; internal set; }
		}

		static readonly Dictionary<string, int> ms_oPaidForTest = new Dictionary<string, int>();
		static int ms_nNextOrder = 1;

		// A test's hook: the next purchase of this product is answered paid. Nothing else calls it.
		public static void MarkNextPurchasePaidForTest(string sProductId)
		{
			int nCount;
			ms_oPaidForTest.TryGetValue(sProductId, out nCount);
			ms_oPaidForTest[sProductId] = nCount + 1;
		}

		public static void ResetForTest()
		{
			ms_oPaidForTest.Clear();
		}

		public static Transaction Purchase(string sProductId)
		{
			return new Transaction(sProductId, UnityEngine.Time.frameCount + 1);
		}

		public static void Cancel(Transaction oTransaction)
		{
			if (oTransaction.answer == Answer.Waiting)
			{
				oTransaction.answer = Answer.Cancelled;
			}
		}

		// The store's answer once it has come (from the frame after the purchase), Waiting before.
		public static Answer Poll(Transaction oTransaction)
		{
			if (oTransaction.answer == Answer.Waiting && UnityEngine.Time.frameCount >= oTransaction.m_nAnswerFrame)
			{
				int nPaid;
				if (ms_oPaidForTest.TryGetValue(oTransaction.ProductId, out nPaid) && nPaid > 0)
				{
					ms_oPaidForTest[oTransaction.ProductId] = nPaid - 1;
					oTransaction.OrderId = "order-" + (ms_nNextOrder++);
					oTransaction.answer = Answer.Paid;
				}
				else
				{
					oTransaction.answer = Answer.NotPaid;
				}
			}
			return oTransaction.answer;
		}
	}
}
