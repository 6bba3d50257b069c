using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using AppStoreBackend;
using UnityEngine;
using Xunit;
using Assert = Xunit.Assert;

namespace GameTests
{
	// A sale bought from its popup in the running game: the popup asks IAPManager, the store
	// answers, and the popup books the sale and the spend only on a paid answer.
	[Collection("Engine")]
	public class StorePurchaseTests : IDisposable
	{
		const string PRODUCT = "coins_tier1";

		readonly List<string> m_Purchased = new List<string>();

		public StorePurchaseTests()
		{
			AppStore.ResetForTest();
			string sFolder = Path.Combine(Path.GetTempPath(), "store-purchase-tests", Guid.NewGuid().ToString("N"));
			Directory.CreateDirectory(sFolder);
			zUserManager.Reset();
			Player.Host.Start(sFolder);
			EngineLoop.Step(5);
			ZEventSystem.AddListener<DynamicSaleSystem.SaleProductPurchasedEvent>(OnSalePurchased);
		}

		public void Dispose()
		{
			ZEventSystem.RemoveListener<DynamicSaleSystem.SaleProductPurchasedEvent>(OnSalePurchased);
			AppStore.ResetForTest();
			EngineLoop.Reset();
		}

		void OnSalePurchased(DynamicSaleSystem.SaleProductPurchasedEvent e)
		{
			m_Purchased.Add(e.SaleID);
		}

		// The sale popup as a sale prefab lays it out: one slot whose buy button acts for its product.
		static UIDynamicSalePopup OpenSalePopup(DynamicSaleSystem.Sale oSale)
		{
			GameObject oTemplates = new GameObject("Templates");
			oTemplates.SetActive(false);
			GameObject pfSlot = new GameObject("SaleSlot");
			pfSlot.transform.parent = oTemplates.transform;
			pfSlot.AddComponent<UIDynamicSaleItemSlot>();
			GameObject oBuy = new GameObject("Buy");
			oBuy.transform.parent = pfSlot.transform;
			oBuy.AddComponent<UIButtonZ>().m_ClickCommand = "buy_sale_item";

			GameObject oPopup = new GameObject("SalePopup");
			GameObject oSlotSpot = new GameObject("Slot");
			oSlotSpot.transform.parent = oPopup.transform;
			UIDynamicSalePopup oSalePopup = oPopup.AddComponent<UIDynamicSalePopup>();
			UIDynamicSalePopup.Layout oLayout = new UIDynamicSalePopup.Layout();
			oLayout.m_GameObject = oPopup;
			oLayout.m_Slots = new List<UIDynamicSalePopup.Layout.Slot> { new UIDynamicSalePopup.Layout.Slot { m_SlotPrefab = pfSlot, m_Transform = oSlotSpot.transform } };
			oSalePopup.m_Layouts = new List<UIDynamicSalePopup.Layout> { oLayout };
			oSalePopup.m_CancelButton = new GameObject("Cancel").AddComponent<UIButtonZ>();
			oSalePopup.m_CancelButton.transform.parent = oPopup.transform;
			oSalePopup.Setup(oSale, "map");
			EngineLoop.Step();
			return oSalePopup;
		}

		static float TotalSpent()
		{
			return zCurrentUser.instance.getFloat("TotalAmountSpent", 0f, UserDataStore.LocalAndServer);
		}

		[Fact]
		public void ASaleBoughtUnpaidGrantsNothingAndOnceMarkedPaidIsBookedOnce()
		{
			UnityEngine.Object.Instantiate(Resources.Load<GameObject>("IAPManager"));
			LiveEventConfig.Load(new Hashtable
			{
				{ "DynamicSalesRequiredLevel", 0.0 },
				{ "DynamicSalesCurrentSale", new Hashtable
					{
						{ "SaleID", "spring_sale" },
						{ "AnalyticsID", "spring_sale_analytics" },
						{ "Dates", new Hashtable { { "Method", "StartAndEndDates" }, { "Data", new Hashtable { { "StartDate", LiveEventConfig.Utc(TimeSpan.FromDays(-1)) }, { "EndDate", LiveEventConfig.Utc(TimeSpan.FromDays(2)) } } } } },
						{ "SaleProducts", new Hashtable { { "Method", "ProductList" }, { "Data", new Hashtable { { "Products", new ArrayList { PRODUCT } } } } } },
						{ "RequireDynamicPrefab", false },
						{ "MaxPurchases", 1.0 },
					}
				},
			});
			DynamicSaleSystem.instance.BuildSales();
			DynamicSaleSystem.Sale oSale = DynamicSaleSystem.instance.GetCurrentAvailableSale();
			Assert.NotNull(oSale);
			OpenSalePopup(oSale);

			// The store answers unpaid: the sale stays on offer and nothing is booked.
			Assert.True(Player.Host.Click("buy_sale_item"));
			EngineLoop.Step(3);
			Assert.Empty(m_Purchased);
			Assert.Equal(0f, TotalSpent());
			Assert.Same(oSale, DynamicSaleSystem.instance.GetCurrentAvailableSale());

			// Marked paid, the next press books the sale and its price once; the sale is sold out.
			AppStore.MarkNextPurchasePaidForTest(PRODUCT);
			Assert.True(Player.Host.Click("buy_sale_item"));
			EngineLoop.Step(3);
			Assert.Equal(new[] { "spring_sale" }, m_Purchased);
			Assert.Equal(1.99f, TotalSpent(), 3);
			Assert.Null(DynamicSaleSystem.instance.GetCurrentAvailableSale());

			// Another press is a new purchase, unpaid again: nothing more is booked.
			if (Player.Host.Click("buy_sale_item"))
			{
				EngineLoop.Step(3);
			}
			Assert.Single(m_Purchased);
			Assert.Equal(1.99f, TotalSpent(), 3);
		}
	}
}
