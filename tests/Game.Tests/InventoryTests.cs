/*
 * Runs the inventory and gacha screens end to end: each test seeds currency or items with Give or
 * ClaimGift, taps through the panels with scripted commands, and checks the account's cached
 * balances as well as the item counts. Every expected balance is the seeded amount minus the
 * prices paid along the way. Two tests zero the server's sc while the client still holds its
 * cached balance, to show that a refused request leaves the panel ready for a retry. Another
 * checks that buying materials inside the evolution panel leaves the back-key stack at the same
 * depth.
 */
using UnityEngine;
using Xunit;
using zenmetor.Telbeto;
using zenmetor.Telbeto.Server;

namespace Game.Tests
{
	public class InventoryTests
	{
		/// <summary>
		/// Read through the singletons on every access, so it follows the account of the game
		/// currently open.
		/// </summary>
		private static AccountProfile Account { get { return PlayerInfoManager.Singleton.AccountProfile; } }

		private static PlayerInventory Inventory { get { return Account.CurPlayerProfile._playerInventory; } }

		[Fact]
		public void TheGachaDrawsOneAtTheFirstDayPriceAndTenAtTheFull()
		{
			using (var game = new TestGame())
			{
				game.Run("wait 0.2");
				// The fresh 5 hc plus 300 makes 305. One draw at the first-day price of 15 leaves
				// 290, ten draws cost 270 and leave 20, and a further ten-draw is refused with the
				// balance untouched.
				game.Give("hc", 300);
				game.Run("send TownHome/_offsetTransform/Button(Gacha) OnClick", "wait 0.3");
				Assert.Contains("Gacha/_homePanel/_grid/Gacha00/_name: IDS_GACHA_GOLD", game.Run("show"));
				// The box's page shows the first-draw price and the event activity.
				string shown = game.Run("send Gacha/_homePanel/_grid/Gacha00 OnClick", "wait 0.3", "show");
				Assert.Contains("Gacha/Choice/_discount1Count: 15", shown);
				Assert.Contains("Gacha/Choice/_labelUp: Buy 5 draws, get 1 more free!", shown);
				game.Run("send Gacha/Choice/_open1 OnClick", "send UIMessageBoxManager/MessageBox/OK OnClick", "wait 3");
				Assert.Equal(290, Account.HardCurrency);
				shown = game.Run("show");
				Assert.Contains("Gacha/_resultPanel/_resultGrid/Result00/_name: IDS_ITEM_", shown);
				// A one-draw result fills only Result00; the ten-draw below fills slots through
				// Result09.
				Assert.DoesNotContain("Result01", shown);
				game.Run("send Gacha OnClickCloseResult", "wait 0.3",
					"send Gacha/Choice/_open10 OnClick", "send UIMessageBoxManager/MessageBox/OK OnClick", "wait 3");
				Assert.Equal(20, Account.HardCurrency);
				shown = game.Run("show");
				Assert.Contains("Gacha/_resultPanel/_resultGrid/Result09/_name: IDS_ITEM_", shown);
				Assert.Contains("Gacha/_hcLabel: 20", shown);

				game.Run("send Gacha OnClickCloseResult", "wait 0.3", "send Gacha/Choice/_open10 OnClick", "send UIMessageBoxManager/MessageBox/OK OnClick");
				Assert.Contains("IDS_HC_NOT_ENOUGH", game.Run("show"));
				Assert.Equal(20, Account.HardCurrency);
			}
		}

		[Fact]
		public void AnItemIsFusedThenEvolvedAndARuneCombined()
		{
			using (var game = new TestGame())
			{
				game.Run("wait 0.2");
				game.Give("hc", 100);
				// The gift pairs prop ids with counts: 5000 sc, one armor, six rings, two of the
				// first evolution material, one of the second, and three attack runes. No third
				// material is given, so the evolution has to buy it.
				game.ClaimGift("money", 5000, "item_armor_01", 1, "item_ring_02", 6, "mat_evo_01", 2, "mat_evo_02", 1, "item_rune_attack_01", 3);
				// The sword worn comes first.
				string shown = game.Run("send TownHome/_offsetTransform/Button(Inventory) OnClick", "wait 0.3", "send Inventory/_grid/Item0000 OnClick", "show");
				Assert.Contains("Inventory/Detail/_name: IDS_ITEM_SWORD_01", shown);
				Assert.Contains("Inventory/Detail/_fusionLevelValue: 0/3", shown);
				Assert.Contains("Inventory/Detail/Stars/_stars0 (sprite star_white)", shown);
				game.Run("send Inventory/_fusionButton OnClick", "wait 0.3",
					"send Inventory/Fusion/_addButtons0 OnClick", "send Inventory/_grid/Item0001 OnClick");
				// One armor is worth 60 XP, and the fusion turns it into 60 of the 100 XP the next
				// level needs, while sc falls to 4880.
				Assert.Contains("Inventory/_selectXp: 60", game.Run("show"));
				shown = game.Run("send Inventory/_selectOkButton OnClick", "send Inventory/Fusion/_fusionButton OnClick", "wait 5", "show");
				Assert.Contains("Inventory/Fusion/_fusionProgressValue: 60/100 XP", shown);
				Assert.Contains("Inventory/_scLabel: 4880", shown);
				Assert.Equal(0, Inventory.GetItemCount("item_armor_01"));

				// Six rings take the sword to its top fusion level; with the materials, it evolves for sc.
				game.Run("send Inventory/Fusion/_addButtons0 OnClick", "send Inventory/_grid/Item0001 OnClick", "send Inventory/_grid/Item0002 OnClick", "send Inventory/_grid/Item0003 OnClick",
					"send Inventory/_grid/Item0004 OnClick", "send Inventory/_grid/Item0005 OnClick", "send Inventory/_grid/Item0006 OnClick");
				// The six rings add 480 XP, 80 each, which is enough for fusion level 3; sc goes
				// from 4880 to 3920.
				Assert.Contains("Inventory/_selectXp: 480", game.Run("show"));
				game.Run("send Inventory/_selectOkButton OnClick", "send Inventory/Fusion/_fusionButton OnClick", "wait 15");
				Assert.Equal(3, Inventory._inventory[0]._fusionLevel);
				Assert.Equal(3920, Account.SoftCurrency);
				shown = game.Run("send Inventory/Fusion/_inventoryButton OnClick", "wait 0.3",
					"send Inventory/_grid/Item0000 OnClick", "send Inventory/_evolutionButton OnClick", "wait 0.3", "show");
				Assert.Contains("Inventory/Evolution/matAmountLabels0: [00ff00]2/2", shown);
				// Evolving costs these 2000 coins, so sc drops from 3920 to 1920 once it goes
				// through, and it uses up both mat_evo_01.
				Assert.Contains("Inventory/Evolution/coinsNeeded: 2000 coins", shown);
				// Short of the third material it does not evolve; the material is bought from the panel for hc.
				Assert.Contains("IDS_INSUFFICIENT_MATERIALS", game.Run("send Inventory/Evolution/buttonEvolve OnClick", "show"));
				shown = game.Run("send UIMessageBoxManager/MessageBox/OK OnClick", "send Inventory/Evolution/matAddButtons2 OnClick", "wait 0.3", "show");
				Assert.Contains("Inventory/Evolution/singleNormalPrice: 10", shown);
				// The fresh 5 hc plus 100 makes 105. The single material at 10 leaves 95, and the
				// hc rune combine afterwards takes 20 more, leaving 75.
				game.Run("send Inventory/Evolution/buyMaterialPanel/Buy OnClick", "wait 1");
				Assert.Equal(1, Inventory.GetItemCount("mat_evo_03"));
				Assert.Equal(95, Account.HardCurrency);
				game.Run("send Inventory/Evolution/buttonEvolve OnClick", "wait 5");
				Assert.Equal(1, Inventory._inventory[0]._evolutionLevel);
				Assert.Equal(1920, Account.SoftCurrency);
				Assert.Equal(0, Inventory.GetItemCount("mat_evo_01"));

				// Three runes make one of the next for hc, which never fails.
				shown = game.Run("send UIMessageBoxManager/MessageBox/No OnClick", "send Inventory/Evolution/buttonBack OnClick", "wait 0.5",
					"send Inventory/_grid/Item0000 OnClick", "show");
				Assert.Contains("Inventory/Detail/Stars/_stars0 (sprite star_gold)", shown);
				// Item0001 is the attack rune, and the combine panel previews the next rune's
				// attack.
				shown = game.Run("send Inventory/_grid/Item0001 OnClick", "send Inventory/_combineRuneButton OnClick", "wait 0.3", "show");
				Assert.Contains("Inventory/CombineRune/_combineRunePanel/_rightAtt: IDS_ATT_ATTACK +40", shown);
				shown = game.Run("send Inventory/CombineRune/_combineRunePanel/_hcButton OnClick", "send UIMessageBoxManager/MessageBox/OK OnClick", "wait 5", "show");
				Assert.Contains("Inventory/CombineRune/_combineRuneSuccessPanel/_successRuneName: IDS_ITEM_RUNE_ATTACK_02", shown);
				game.Run("send Inventory/CombineRune/_combineRuneSuccessPanel/_successConfirmButton OnClick");
				Assert.Equal(0, Inventory.GetItemCount("item_rune_attack_01"));
				Assert.Equal(1, Inventory.GetItemCount("item_rune_attack_02"));
				Assert.Equal(75, Account.HardCurrency);
				Assert.Contains("Inventory/_hcLabel: 75", game.Run("show"));

				Assert.Contains("screen TownHome", game.Run("send Inventory/Back OnClick", "wait 0.1", "show"));
				Assert.False(UIManager.Instance.IsUIOpened("Inventory"));
			}
		}

		[Fact]
		public void AFusionOrRuneCombineTheServerRefusesCanBeTriedAgain()
		{
			using (var game = new TestGame())
			{
				game.Run("wait 0.2");
				game.ClaimGift("money", 5000, "item_armor_01", 1, "item_rune_attack_01", 3);
				game.Run("send TownHome/_offsetTransform/Button(Inventory) OnClick", "wait 0.3", "send Inventory/_grid/Item0000 OnClick", "send Inventory/_fusionButton OnClick", "wait 0.3",
					"send Inventory/Fusion/_addButtons0 OnClick", "send Inventory/_grid/Item0001 OnClick", "send Inventory/_selectOkButton OnClick");
				// The coins were spent on another device: the server refuses.
				string me = Gluon.Instance.playerInfo.playerId;
				// The client still holds its cached coins, so the fusion request reaches the
				// server, which refuses it. The error box's OK leaves the fusion panel open, and
				// the retry with the coins restored consumes the armor.
				int sc = GameServer.GetCurrency(me, "sc");
				GameServer.AddCurrency(me, "sc", -sc);
				Assert.Contains("IDS_CGS_ERROR_148", game.Run("send Inventory/Fusion/_fusionButton OnClick", "wait 0.5", "show"));
				GameServer.AddCurrency(me, "sc", sc);
				game.Run("send UIMessageBoxManager/MessageBox/OK OnClick", "send Inventory/Fusion/_fusionButton OnClick", "wait 5");
				Assert.Equal(0, Inventory.GetItemCount("item_armor_01"));

				sc = GameServer.GetCurrency(me, "sc");
				// Zeroing sc again makes the server refuse the sc combine, and the combine effect
				// never starts. Once the coins are back, the same button reaches the failed panel
				// of a combine that did run.
				GameServer.AddCurrency(me, "sc", -sc);
				game.Run("send Inventory/Fusion/_inventoryButton OnClick", "wait 0.3", "send Inventory/_grid/Item0001 OnClick", "send Inventory/_combineRuneButton OnClick", "wait 0.3",
					"send Inventory/CombineRune/_combineRunePanel/_scButton OnClick", "wait 2", "send UIMessageBoxManager/MessageBox/OK OnClick");
				Assert.False(game.Find("Inventory/CombineRune/_combineRunePanel/_combineEffect").activeSelf);
				GameServer.AddCurrency(me, "sc", sc);
				Assert.Contains("_combineRuneFailedPanel/_failedTips", game.Run("send Inventory/CombineRune/_combineRunePanel/_scButton OnClick", "wait 5", "show"));
			}
		}

		[Fact]
		public void MissingEvolutionMaterialsBoughtOneOrAllLeaveTheScreensBackKey()
		{
			using (var game = new TestGame())
			{
				game.Run("wait 0.2");
				game.Give("hc", 100);
				game.Run("send TownHome/_offsetTransform/Button(Inventory) OnClick", "wait 0.3", "send Inventory/_grid/Item0000 OnClick", "send Inventory/_evolutionButton OnClick", "wait 0.3");
				// The stack depth with the evolution panel open; buying one material, or all of
				// them, has to end at this same depth.
				int depth = BackKeyManager.Instance.Depth;
				game.Run("send Inventory/Evolution/matAddButtons2 OnClick", "send Inventory/Evolution/buyMaterialPanel/Buy OnClick", "wait 1");
				Assert.Equal(1, Inventory.GetItemCount("mat_evo_03"));
				Assert.Equal(depth, BackKeyManager.Instance.Depth);
				// Buy-all is confirmed with Yes and leaves 2 of mat_evo_01 in the inventory.
				game.Run("send Inventory/Evolution/discountBtnBuyAll/buttonBuyAll OnClick", "send UIMessageBoxManager/MessageBox/Yes OnClick", "wait 1");
				Assert.Equal(2, Inventory.GetItemCount("mat_evo_01"));
				Assert.Equal(depth, BackKeyManager.Instance.Depth);
			}
		}

		[Fact]
		public void AFailedRuneCombinesOfferingOpensTheGachasRuneTab()
		{
			using (var game = new TestGame())
			{
				game.Run("wait 0.2");
				game.ClaimGift("money", 1000, "item_rune_attack_01", 3);
				// The server's first combine for sc fails.
				game.Run("send TownHome/_offsetTransform/Button(Inventory) OnClick", "wait 0.3", "send Inventory/_grid/Item0001 OnClick", "send Inventory/_combineRuneButton OnClick", "wait 0.3",
					"send Inventory/CombineRune/_combineRunePanel/_scButton OnClick", "wait 5");
				// The offering button leaves the inventory for the gacha with its rune tab
				// checked, and the dump must carry no exception text from the switch.
				string shown = game.Run("send Inventory/CombineRune/_combineRuneFailedPanel/_failedMakeOfferingButton OnClick", "wait 0.3", "show");
				Assert.DoesNotContain("Exception", shown);
				Assert.True(UIManager.Instance.IsUIOpened("Gacha"));
				Assert.True(game.Find("Gacha").GetComponent<UIGacha>()._tabRune.isChecked);
			}
		}
	}
}
