using System;
using System.IO;
using UnityEngine;
using Xunit;

namespace GameTests
{
	// The chef shop as the player reaches it: the map's chef shop button, then the shop's own buttons;
	// coins come out of the user's Parse wallet.
	[Collection("Engine")]
	public class ChefShopTests
	{
		static bool Settled()
		{
			return CParseWrapper.IsLoggedIn && !CParseWrapper.User.HasChanges && !CParseWrapper.instance.hasPendingWork;
		}

		static int WalletCoins()
		{
			int nCoins;
			Assert.True(CParseWrapper.User.TryGetInt("Coins", out nCoins));
			return nCoins;
		}

		[Fact]
		public void BuyingAnOutfitWithEnoughCoinsOwnsAndEquipsItWithTooFewItIsRefused()
		{
			string folder = Path.Combine(Path.GetTempPath(), "chefshop-" + Guid.NewGuid().ToString("N"));
			Directory.CreateDirectory(folder);
			zUserManager.Reset();
			UserWorld.StartPastTheIntro(folder);
			ObstacleRound.Step(() => global::Game.Get.gameState == global::Game.eStates.map && Settled(), 600);
			zFriendFlixUser.acceptGift(zFriendFlixUser.GiftTypes.Coins, 100, false, "Test");
			ObstacleRound.Step(Settled, 600);

			Assert.True(Player.Host.Execute("click showchefshop", TextWriter.Null));
			ObstacleRound.Step(() => global::Game.Get.gameState == global::Game.eStates.chefshop, 60);
			// The shop holds input before its first-visit help opens.
			EngineLoop.Step(30);
			// The first visit opens the help popup on the selected outfit's bonuses; its close takes it away.
			Assert.Equal("+0", GameObject.Find("HelpPopup(Clone)/Hearts").GetComponent<UILabel>().text);
			GameFlowTests.Tap(GameObject.Find("HelpPopup(Clone)/Close"));
			EngineLoop.Step(30);
			Assert.Null(GameObject.Find("HelpPopup(Clone)"));
			// It opens on the equipped (default) outfit; a tap on the gourmet's slot centres and selects it.
			Assert.Equal("Default", GameObject.Find("Outfit/Name").GetComponent<UILabel>().text);
			GameFlowTests.Tap(GameObject.Find("Grid/Slot2"));
			ChefShopManager.ChefOutfit gourmet = ChefShopManager.Get.GetOutfit("gourmet");
			Assert.Equal("Gourmet", GameObject.Find("Outfit/Name").GetComponent<UILabel>().text);
			Assert.Equal("+" + gourmet.DailyBonus, GameObject.Find("Outfit/DailyBonus").GetComponent<UILabel>().text);
			// An unowned outfit shows what it adds, with the open lock.
			Assert.NotNull(GameObject.Find("Outfit/DailyBonusAdded"));
			Assert.NotNull(GameObject.Find("Outfit/OpenLock"));

			// The outfit costs 150: with 100 the wallet refuses and nothing changes.
			GameFlowTests.Tap(GameObject.Find("ChefShop/Buy"));
			ObstacleRound.Step(Settled, 600);
			EngineLoop.Step(10);
			Assert.False(zFriendFlixUser.OwnsChefOutfit(zCurrentUser.instance, gourmet.m_Identifier));
			Assert.Equal(100, WalletCoins());
			Assert.NotNull(GameObject.Find("ChefShop/Buy"));

			zFriendFlixUser.acceptGift(zFriendFlixUser.GiftTypes.Coins, 100, false, "Test");
			ObstacleRound.Step(Settled, 600);
			GameFlowTests.Tap(GameObject.Find("ChefShop/Buy"));
			ObstacleRound.Step(() => zFriendFlixUser.OwnsChefOutfit(zCurrentUser.instance, gourmet.m_Identifier) && Settled(), 600);
			// The hearts and the coin bonus fly to the totals.
			EngineLoop.Step(180);

			int nOutfit, nVariation;
			zFriendFlixUser.GetEquippedOutfit(zCurrentUser.instance, out nOutfit, out nVariation);
			Assert.Equal(gourmet.m_Identifier, nOutfit);
			Assert.Equal(50, WalletCoins());
			Assert.Null(GameObject.Find("ChefShop/Buy"));
			Assert.NotNull(GameObject.Find("ChefShop/Equip"));
			Assert.Equal(gourmet.DailyBonus.ToString(), GameObject.Find("Total/DailyBonus").GetComponent<UILabel>().text);
			Assert.Equal("6", GameObject.Find("Total/MaxHearts").GetComponent<UILabel>().text);
			Assert.True(GameObject.Find("Total/heart_slot_6/heart").activeInHierarchy);
			// The owned outfit counts in the totals, so its added bonuses are hidden; another unowned one shows them.
			Assert.Null(GameObject.Find("Outfit/DailyBonusAdded"));
			Assert.Null(GameObject.Find("Outfit/MaxHearts"));
			Assert.Null(GameObject.Find("Outfit/OpenLock"));
			GameFlowTests.Tap(GameObject.Find("Grid/Slot3"));
			Assert.NotNull(GameObject.Find("Outfit/DailyBonusAdded"));
			Assert.NotNull(GameObject.Find("Outfit/OpenLock"));
			// The outfit's preview chef cheers; the player's chef is built in the outfit from now on.
			Chef preview = GameObject.Find("Slot2/pf_local_friend_avatar/position01").GetComponentInChildren<Chef>();
			Assert.Equal("pf_chef_gourmet_a(Clone)", preview.name);
			Assert.True(preview.GetAnimator().GetBool("Cheer"));
			GameObject restaurant = UnityEngine.Object.Instantiate(Resources.Load<GameObject>("Characters/Restaurant"));
			Assert.Equal("pf_chef_gourmet_a(Clone)", restaurant.GetComponentInChildren<ChefBuilder>().chef.name);
		}

		[Fact]
		public void ASlotAfterAHiddenOneSelectsItsOwnOutfit()
		{
			string folder = Path.Combine(Path.GetTempPath(), "chefshop-" + Guid.NewGuid().ToString("N"));
			Directory.CreateDirectory(folder);
			zUserManager.Reset();
			UserWorld.StartPastTheIntro(folder);
			ObstacleRound.Step(() => global::Game.Get.gameState == global::Game.eStates.map && Settled(), 600);
			// The shop no longer sells the gourmet outfit, so its slot is hidden.
			ChefShopManager.ChefOutfit gourmet = ChefShopManager.Get.GetOutfit("gourmet");
			int nGourmet = ChefShopManager.Get.m_Outfits.IndexOf(gourmet);
			ChefShopManager.Get.m_Outfits.Remove(gourmet);
			try
			{
				Assert.True(Player.Host.Execute("click showchefshop", TextWriter.Null));
				ObstacleRound.Step(() => global::Game.Get.gameState == global::Game.eStates.chefshop, 60);
				EngineLoop.Step(30);
				GameFlowTests.Tap(GameObject.Find("HelpPopup(Clone)/Close"));
				EngineLoop.Step(30);
				Assert.Null(GameObject.Find("Grid/Slot2"));
				GameFlowTests.Tap(GameObject.Find("Grid/Slot3"));
				Assert.Equal("Pastry", GameObject.Find("Outfit/Name").GetComponent<UILabel>().text);
			}
			finally
			{
				ChefShopManager.Get.m_Outfits.Insert(nGourmet, gourmet);
			}
		}
	}
}
