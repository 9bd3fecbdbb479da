/*
 * Tests the store screens through TestGame's text commands, checking the screen dump together with
 * the account's currencies and inventory and the server's own records. Purchases are made for soft
 * currency (sc) and hard currency (hc), and the tests move between the item store and the gold
 * store. They also cover the category filters and the store tutorial's one free purchase, which is
 * not offered again after a restart on the same data path. The remaining tests cover app store
 * purchases that fail unless completed by the test hook, a made-up order sent straight to the
 * server, and the first pay event's tip.
 */
using System.Linq;
using UnityEngine;
using Xunit;
using zenmetor.Telbeto;
using zenmetor.Telbeto.Server;

namespace Game.Tests
{
	public class StoreTests
	{
		/// <summary>
		/// Read afresh on each use, so every assertion sees the profile as it stands after the last
		/// command.
		/// </summary>
		private static AccountProfile Account { get { return PlayerInfoManager.Singleton.AccountProfile; } }

		[Fact]
		public void TheItemStoreSellsForSoftAndHardCurrency()
		{
			using (var game = new TestGame())
			{
				game.Run("wait 0.1");
				game.Give("sc", 3000);
				game.Give("hc", 50);
				string shown = game.Run("open Store", "wait 0.2", "show");
				Assert.Contains("Store/_uiGrid/StoreItemsword_sale/_nameText: IDS_STORE_SWORD_SALE", shown);
				Assert.Contains("Store/_uiGrid/StoreItemsword_sale/_sellPrice: 2,400", shown);
				Assert.Contains("Store/TopPanel/_scLabel: 3,000", shown);
				Assert.DoesNotContain("StoreItemsc_pack_small", shown);

				// A new player's first potion is the store tutorial's free purchase; the next is paid.
				game.Run("send Store/_uiGrid/StoreItempotion_hp_50/_buyButton OnClick", "wait 0.1");
				Assert.Equal(3000, Account.SoftCurrency);
				game.Run("send Store/_uiGrid/StoreItempotion_hp_50/_buyButton OnClick", "wait 0.1");
				// The paid potion costs 500 sc, taking the 3000 given down to 2500.
				Assert.Equal(2500, Account.SoftCurrency);
				// The count of 25 covers both the free and the paid purchase.
				Assert.Equal(25, Account.CurPlayerProfile._playerInventory.GetItemCount("item_potion_01"));

				// OK confirms the hc purchase; 50 hc falling to 25 means the armour costs 25.
				game.Run("send Store/_uiGrid/StoreItemarmor_hc/_buyButton OnClick", "send UIMessageBoxManager/MessageBox/OK OnClick", "wait 0.1");
				Assert.Equal(25, Account.HardCurrency);
				Assert.Equal(1, Account.CurPlayerProfile._playerInventory.GetItemCount("item_armor_01"));

				// The purchase stops at the message box, which is left unanswered, so no ring is
				// added.
				shown = game.Run("send Store/_uiGrid/StoreItemring_pack/_buyButton OnClick", "show");
				Assert.Contains("box MessageBox", shown);
				Assert.Equal(0, Account.CurPlayerProfile._playerInventory.GetItemCount("item_ring_02"));
			}
		}

		[Fact]
		public void TheGoldStoreOpensFromTheStoreExchangesHcForGoldAndGoesBack()
		{
			using (var game = new TestGame())
			{
				game.Give("hc", 50);
				string shown = game.Run("send TownHome/_offsetTransform/Button(Store) OnClick", "wait 0.2", "send Store/TopPanel/_hcButton OnClick", "wait 0.3", "show");
				Assert.DoesNotContain("Exception", shown);
				Assert.Contains("StoreGold/_uiGrid/StoreItemhc_60/_sellPrice: $5.00", shown);
				Assert.Contains("StoreGold/_uiGrid/StoreItemhc_60/_firstPayGrid/FirstPayReward/_valueLabel: x5000", shown);
				// The label reads 55 after the gift of 50, so the account already held 5 hc.
				Assert.Contains("StoreGold/TopPanel/_hcLabel: 55", shown);
				Assert.DoesNotMatch(@"StoreGold/\S*_tutorialArrow", shown);

				shown = game.Run("send StoreGold/_tokenButton OnClick", "wait 0.2", "send StoreGold/_uiGrid/StoreItemsc_pack_small/_buyButton OnClick",
					"send UIMessageBoxManager/MessageBox/OK OnClick", "wait 0.2", "show");
				// The small sc pack costs 20 hc (55 to 35) and adds 5,000 sc, and both stores' top
				// panels show the new amounts.
				Assert.Contains("StoreGold/TopPanel/_hcLabel: 35", shown);
				Assert.Contains("Store/TopPanel/_hcLabel: 35", shown);
				Assert.Contains("Store/TopPanel/_scLabel: 5,000", shown);
				// The server's own hc must match the amount the screens show.
				Assert.Equal(35, GameServer.GetCurrency(Gluon.Instance.playerInfo.playerId, "hc"));

				shown = game.Run("send StoreGold/_backButton OnClick", "wait 0.2", "show");
				Assert.Equal("Store", UIManager.Instance.CurrentUI);
				Assert.DoesNotContain("screen StoreGold", shown);
				// The item store is still in place underneath, with its sale text intact.
				Assert.Contains("Store/_uiGrid/StoreItemsword_sale/_discountText: 20% IDS_SALE_OFF", shown);
				// Opening the gold store a second time must also succeed without an exception.
				shown = game.Run("send Store/TopPanel/_hcButton OnClick", "wait 0.3", "show");
				Assert.DoesNotContain("Exception", shown);
				Assert.Contains("StoreGold/_uiGrid/StoreItemhc_60/_sellPrice: $5.00", shown);
			}
		}

		[Fact]
		public void AFilterJumpsToItsCategoryAndTheTutorialBuysOnce()
		{
			using (var game = new TestGame())
			{
				game.Run("wait 0.1", "open Store", "wait 0.2");
				UIStore store = game.Find("Store").GetComponent<UIStore>();
				// The vanity items lie past the first rows; the potions come first.
				game.Run("send Store/_filterButtons4 OnClick", "wait 1.5");
				// The one and a half second wait lets the scroll settle, and a value above 0.01
				// means the list has moved down from the top.
				Assert.InRange(store._scrollBar.scrollValue, 0.01f, 1f);
				game.Run("send Store/_filterButtons0 OnClick", "wait 1.5");
				Assert.Equal(0f, store._scrollBar.scrollValue);

				// BeginStep1 starts the tutorial step, so the direct tutorial purchase gives 20
				// potions the first time and is refused with error 131 the second time.
				game.Run("send Store BeginStep1");
				UIStoreItem.PreSendBuyRequest_tutorial("potion_hp_50", null);
				game.Run("wait 0.1");
				Assert.Equal(20, Account.CurPlayerProfile._playerInventory.GetItemCount("item_potion_01"));
				UIStoreItem.PreSendBuyRequest_tutorial("potion_hp_50", null);
				string shown = game.Run("wait 0.1", "show");
				Assert.Contains("IDS_CGS_ERROR_131", shown);
			}
		}

		[Fact]
		public void TheTownsStoreStepRunsTheStoresTutorialAndEndsWithItsPurchase()
		{
			// The data path of the first game is kept so that the second game loads the same saved
			// data, with the tutorial already done.
			string dataPath;
			using (var game = new TestGame())
			{
				Assert.Contains("TownHome/_tutorialTip: IDS_TU_TOWN_BUY_20", game.Run("wait 0.1", "show"));
				string shown = game.Run("send TownHome/_offsetTransform/Button(Store) OnClick", "wait 0.2", "show");
				Assert.Contains("Store/_tutorialTips0/Text: IDS_TU_BUY_STEP_1", shown);
				Assert.Contains("StoreItempotion_hp_50/Tutorial/_tutorialArrow", shown);
				// With no sc, the tutorial's potion is the server's free purchase.
				shown = game.Run("send Store/_uiGrid/StoreItempotion_hp_50/_buyButton OnClick", "wait 0.1", "show");
				Assert.Contains("Store/_tutorialTips1/Text: IDS_TU_BUY_STEP_2", shown);
				Assert.Equal(20, Account.CurPlayerProfile._playerInventory.GetItemCount("item_potion_01"));
				shown = game.Run("send Store/_backButton OnClick", "wait 0.1", "show");
				Assert.Contains("TownHome/_tutorialTip: IDS_TU_TOWN_FUSION_60", shown);
				dataPath = game.DataPath;
			}
			using (var game = new TestGame(dataPath))
			{
				Assert.DoesNotContain("IDS_TU_BUY_STEP_1", game.Run("wait 0.1", "open Store", "wait 0.2", "show"));
			}
		}

		[Fact]
		public void AnAppStorePurchaseEndsUnpaidUnlessPaid()
		{
			using (var game = new TestGame())
			{
				game.Run("wait 0.2");
				// With no completed store transaction, the purchase must leave hc unchanged and
				// report a failure.
				int hc = Account.HardCurrency;
				string shown = game.Run("open StoreGold", "wait 0.2", "show");
				Assert.Contains("_sellPrice: $5.00", shown);
				game.Run("send StoreGold/_uiGrid/StoreItemhc_60/_buyButton OnClick", "wait 0.1");
				Assert.Equal(hc, Account.HardCurrency);
				Assert.Contains("IDS_IAP_FAILED", game.Run("show"));

				// The hook lets the next purchase of this product succeed; afterwards hc reaches
				// 65, two swords are held and the first pay event is no longer active.
				Zenmetor.Plugins.AInAppPurchase.AInAppPurchase.CompleteNextPurchaseForTest("com.zenmetor.ewarriors3.HC_60");
				game.Run("send UIMessageBoxManager/MessageBox/OK OnClick", "send StoreGold/_uiGrid/StoreItemhc_60/_buyButton OnClick", "wait 0.2");
				Assert.Equal(65, Account.HardCurrency);
				Assert.Equal(2, Account.CurPlayerProfile._playerInventory.GetItemCount("item_sword_01"));
				Assert.False(FirstPayEventManager.Instance.CurrentEvent.IsActive);

				// OnSCPress switches to the sc tab; the pack's 20 hc takes 65 down to 45 and sc
				// rises to 10000.
				game.Run("send StoreGold OnSCPress", "wait 0.2", "send StoreGold/_uiGrid/StoreItemsc_pack_small/_buyButton OnClick", "send UIMessageBoxManager/MessageBox/OK OnClick", "wait 0.1");
				Assert.Equal(45, Account.HardCurrency);
				Assert.Equal(10000, Account.SoftCurrency);
			}
		}

		[Fact]
		public void AMadeUpOrderIsRefusedAndTheFirstPayEventRuns()
		{
			using (var game = new TestGame())
			{
				string playerId = Gluon.Instance.playerInfo.playerId;
				int hc = GameServer.GetCurrency(playerId, "hc");
				game.Run("open CGS", "wait 0.1", "send GUI cgs MyCGS");
				// Types the payload into the CGS screen, sends it and shows the reply.
				System.Func<string, string> send = payload => game.Run("send GUI payload \"" + payload.Replace("\"", "\\\"") + "\"", "send GUI send", "wait 0.1", "show");

				// The server refuses an order id it never issued with error 143, adds no hc, and
				// leaves the first pay event active.
				string shown = send("{\"messageType\":\"iap\",\"op_type\":\"verify\",\"iap_id\":\"com.zenmetor.ewarriors3.HC_130\",\"order_id\":\"made-up-1\"}");
				Assert.Contains("\"error_code\":143", shown);
				Assert.Equal(hc, GameServer.GetCurrency(playerId, "hc"));
				Assert.Contains("\"active\":true", send("{\"messageType\":\"firstpay\",\"op_type\":\"state\"}"));
			}
		}

		[Fact]
		public void TheFirstPayTipShowsItsTimeAndOpensTheGoldStore()
		{
			using (var game = new TestGame())
			{
				// The wait of 1.1 seconds lets the countdown tick at least once before its text is
				// matched.
				string shown = game.Run("wait 0.2", "open FirstPayEvtTip", "wait 1.1", "show");
				Assert.Matches(@"FirstPayEvtTip/_firstPayTimeLeft: 29d \d\d:\d\d:\d\d", shown);
				Assert.NotNull(FirstPayEventManager.Instance.GetRewardDataById("com.zenmetor.ewarriors3.HC_130"));
				// BuyHC closes the tip and makes the gold store the current screen.
				game.Run("send FirstPayEvtTip/BuyHC OnClick");
				Assert.False(UIManager.Instance.IsUIOpened("FirstPayEvtTip"));
				Assert.Equal("StoreGold", UIManager.Instance.CurrentUI);
			}
		}
	}
}
