/*
 * Exercises the raid boss event end to end through a TestGame driver: each test scripts clicks and
 * waits with game.Run, reads back the printed screen text, and checks it against what the
 * GameServer fake holds for the player. The static properties are re-read on every access rather
 * than cached, so they follow whatever player and event the singletons hold at that moment. The
 * path constants and Row build the object paths that show prints. Picker, BackKey and SoulStore
 * bundle the click sequences that several tests share. Picker and SoulStore request the event info
 * before they press any lobby button.
 */
using System;
using UnityEngine;
using Xunit;
using zenmetor.Telbeto;
using zenmetor.Telbeto.Server;

namespace Game.Tests
{
	public class RaidBossTests
	{
		private static string Me { get { return Gluon.Instance.playerInfo.playerId; } }
		private static AccountProfile Account { get { return PlayerInfoManager.Singleton.AccountProfile; } }
		private static RaidBossEventInfo Event { get { return RaidBossEventManager.Instance.eventInfo; } }
		/// <summary>
		/// Record goes through Event.ID, so it can only be read once the event info has been
		/// loaded.
		/// </summary>
		private static ServerRaidPlayer Record { get { return GameServer.GetRaidPlayer(Me, Event.ID); } }

		private const string Main = "UIRaidBossMain/";
		private const string MyRow = "UIRaidBossMain/node_myInfoItem/RaidBossPlayerItem(Clone)/";
		private const string Boss = "UISelectBoss/List/Grid/bossitem";
		private const string Box = "UIMessageBoxManager/MessageBox/";
		/// <summary>
		/// Rank rows are named by the rank in hexadecimal, right-aligned in 16 characters: rank 2
		/// gives fifteen spaces then "2", and rank 26 gives fourteen spaces then "1A".
		/// </summary>
		private static string Row(long rank) { return "UIRaidBossMain/lb_raidboss/RankList/Grid/" + string.Format("{0,16:X}", rank) + "/"; }

		// The lobby loads the event; its enter button asks for the bosses and opens the picker.
		private static string Picker(TestGame game)
		{
			// Returns the show text taken after the picker opens, so callers can assert on the
			// boss list directly.
			return game.Run("send RaidBossEventManager RequestEventInfo", "wait 0.2", "send UIRaidBossMain/btn_enter OnClick", "wait 0.2", "show");
		}

		[Fact]
		public void TheTownButtonOpensTheLobbyWithTheEventTheBoardAndTheRules()
		{
			using (var game = new TestGame())
			{
				game.Run("wait 0.1");
				// The event began an hour ago and ends two hours from now, which is why the
				// countdown asserted below reads 01:59 and some seconds.
				GameServer.SetRaidBossEventTime(DateTime.UtcNow.AddHours(-1), DateTime.UtcNow.AddHours(2), DateTime.UtcNow.AddDays(1));
				// With level 1_3 not yet finished, the town button shows only the lock message
				// instead of opening the lobby.
				Assert.Contains("Finish IDS_LEVEL_1_3 to unlock the raid boss.", game.Run("send TownHome/_raidBossBtnObj OnClick", "show"));
				// Marking the level finished lets the next tap past the lock.
				PlayerPrefs.SetInt("LevelFinished_level_1_3", 1);
				// The first tap past the lock starts the download of the raid boss bundles.
				game.Run("send " + Box + "OK OnClick", "send TownHome/_raidBossBtnObj OnClick", "wait 1", "send " + Box + "OK OnClick");
				string shown = game.Run("send TownHome/_raidBossBtnObj OnClick", "wait 0.2", "show");
				// The lobby has replaced the town screen.
				Assert.DoesNotContain("screen TownHome", shown);
				Assert.Contains(Main + "node_commonui/lbl_eventTitle: IDS_RAIDBOSS_EVENT_01", shown);
				Assert.Matches(@"node_commonui/lbl_eventTimeLeft: 01:59:\d\d", shown);
				Assert.Contains(Main + "panel_rules/_ruleTipLabel: IDS_RAIDBOSS_RULES2", shown);
				// The server's score of the warrior's worn sword.
				Assert.Contains(Main + "node_commonui/lbl_myGS: 95", shown);

				// "Don't remind" keeps the rules shut on the next visit; the rules button still opens them.
				game.Run("send UIRaidBossMain/panel_rules/checkBoxRemind OnClick", "send UIRaidBossMain/panel_rules/OK OnClick", "send UIRaidBossMain/node_commonui/btn_back OnClick", "wait 0.1");
				// These entries go straight into the server's board; the game sees them only after
				// it requests the board.
				GameServer.SetLeaderboardEntry(Event.lbName, GameServer.CreatePlayer("Ann"), 500, "Ann");
				GameServer.SetLeaderboardEntry(Event.lbName, GameServer.CreatePlayer("Ben"), 200, "Ben");
				// The board's rows tell the board's listeners, not the event's: the town stays.
				Assert.Contains("screen TownHome", game.Run("send RaidBossEventManager RequestLeaderBoardInfo 1 10", "wait 0.1", "show"));
				// Because "don't remind" was ticked, the reopened lobby skips the rules panel, and
				// Ann's 500 ranks above Ben's 200.
				shown = game.Run("send TownHome/_raidBossBtnObj OnClick", "wait 0.2", "show");
				Assert.DoesNotContain("panel_rules", shown);
				Assert.Contains(Row(1) + "lbl_name: Ann", shown);
				Assert.Contains(Row(1) + "lbl_SS: 500", shown);
				Assert.Contains(Row(2) + "lbl_name: Ben", shown);
				// The rules stay reachable through their own button.
				Assert.Contains(Main + "panel_rules/_ruleTipLabel", game.Run("send UIRaidBossMain/btn_rules OnClick", "show"));
			}
		}

		[Fact]
		public void APickedBossIsFoughtWithTheBoughtBuffAndTheWinGoesOnTheBoard()
		{
			using (var game = new TestGame())
			{
				game.Run("wait 0.1");
				// The buff is bought from these 50 hc.
				game.Give("hc", 50);
				string shown = Picker(game);
				Assert.Contains(Boss + "boss_golem/lbl_bossName: IDS_BOSS_GOLEM", shown);
				Assert.Contains(Boss + "boss_golem/node_lvRcmmd", shown);
				Assert.Contains(Boss + "boss_dragon/lbl_rcmmdGS: 300", shown);
				Assert.Contains(Boss + "boss_dragon/lbl_rewardAmount: x60", shown);
				Assert.Contains("UISelectBoss/lbl_buffBonus: x1.5", shown);
				// Ticking the buff opens its confirmation with the price.
				Assert.Contains("UISelectBoss/node_buyBuffSuccess/lbl_buffHCCost2: x20", game.Run("send UISelectBoss/UseBuff OnClick", "show"));
				GameServer.SetLeaderboardEntry(Event.lbName, GameServer.CreatePlayer("Ann"), 500, "Ann");

				// Confirming the buff and picking the golem starts the battle.
				game.Run("send UISelectBoss/node_buyBuffSuccess/OK OnClick", "send " + Boss + "boss_golem OnClick", "wait 0.2");
				Assert.NotNull(game.Find("Battle"));
				// The server and the account profile must agree on the balance after the purchase.
				Assert.Equal(35, GameServer.GetPlayer(Me).hc);
				Assert.Equal(35, Account.HardCurrency);
				Assert.True(RaidBossEventManager.Instance.BuffData.useBuff);
				// The win is reported explicitly; the reward count on the summary matches the soul
				// shards on both sides.
				Assert.Contains("UIRaidBossBattleSummary/node_win/lbl_rewardCount: 30", game.Run("send Battle FinishLevel true", "wait 0.2", "show"));
				Assert.Equal(30, GameServer.GetPlayer(Me).GetCurrency("soul"));
				Assert.Equal(30, Account.CurPlayerProfile.SoulShard);

				// Back in the town the picker opens again: one fight fewer, the wait for the next, the progress.
				shown = game.Run("send UIRaidBossBattleSummary/node_common/Continue OnClick", "wait 0.3", "show");
				// Back at the picker the golem has one fight fewer, and a cooldown of about ten
				// minutes has just begun.
				Assert.Contains(Boss + "boss_golem/lbl_leftAmount: 2", shown);
				Assert.Matches(@"UISelectBoss/node_fightCD/lbl_fightCDLeft: 00:09:5\d", shown);
				Assert.Contains("node_eventProgressFigures/lbl_eventProgress: 1/3", shown);
				shown = game.Run("send UISelectBoss/node_commonui/btn_back OnClick", "wait 0.2", "show");
				// The player's 30 falls below Ann's 500, so the player's own row and board row
				// both show rank 2.
				Assert.Contains(Row(2) + "lbl_SS: 30", shown);
				Assert.Contains(MyRow + "lbl_rank: 2", shown);
			}
		}

		[Fact]
		public void ALostFightGivesNothingAndSaysWhyAndTheWaitCanBePaidOff()
		{
			using (var game = new TestGame())
			{
				game.Run("wait 0.1");
				game.Give("hc", 10);
				Picker(game);
				// Letting 121 seconds pass with no FinishLevel ends the fight as a loss with the
				// FAIL1 reason, whereas an explicit FinishLevel false later gives FAIL2.
				Assert.Contains("node_lose/lbl_loseInfo: IDS_RAIDBOSS_FAIL1", game.Run("send " + Boss + "boss_golem OnClick", "wait 121", "show"));

				// Picking the golem again during the cooldown offers to pay it off with hc instead
				// of starting a fight.
				string shown = game.Run("send UIRaidBossBattleSummary/node_common/Continue OnClick", "wait 0.3", "send " + Boss + "boss_golem OnClick", "show");
				Assert.Contains("UISelectBoss/node_fightNowMsgBox/lbl_fightCDHCCost: x10", shown);
				game.Run("send UISelectBoss/node_fightNowMsgBox/FightNow OnClick", "wait 0.2");
				Assert.NotNull(game.Find("Battle"));
				Assert.Equal(5, GameServer.GetPlayer(Me).hc);
				Assert.Contains("node_lose/lbl_loseInfo: IDS_RAIDBOSS_FAIL2", game.Run("send Battle FinishLevel false", "wait 0.2", "show"));
				Assert.Equal(0, GameServer.GetPlayer(Me).GetCurrency("soul"));
				// Both the timed-out fight and the paid one count against the golem.
				Assert.Equal(2, Record.fights["boss_golem"]);
			}
		}

		[Fact]
		public void AFightThatCannotBePaidOrIsRefusedStartsNothingAndLeavesThePlayerFreeToFightAgain()
		{
			using (var game = new TestGame())
			{
				// The event is loaded first because Record reads Event.ID.
				game.Run("wait 0.1", "send RaidBossEventManager RequestEventInfo", "wait 0.2");
				// With two fights recorded against it, the lich is shown masked, and picking it
				// starts no battle.
				Record.fights["boss_lich"] = 2;
				string shown = Picker(game);
				// With no hc, the buff price is wrapped in red colour tags.
				Assert.Contains("UISelectBoss/lbl_buffHCCost: [FF0000]x20[-]", shown);
				Assert.Contains(Boss + "boss_lich/node_mask", shown);
				Assert.Contains(Box + "Text: IDS_HC_NOT_ENOUGH", game.Run("send UISelectBoss/UseBuff OnClick", "show"));
				// A refused buff leaves its checkbox unticked.
				Assert.False(game.Find("UISelectBoss/cb_useBuff").GetComponent<UICheckbox>().isChecked);
				game.Run("send " + Box + "Cancel OnClick", "send " + Boss + "boss_lich OnClick", "wait 0.2");
				Assert.Null(game.Find("Battle"));

				// Another device spent the 50 hc that the game still counts: the server refuses the buff.
				game.Give("hc", 45);
				GameServer.AddCurrency(Me, "hc", -50);
				// The refused buff returns the player to the town and records no golem fight.
				shown = game.Run("send UISelectBoss/UseBuff OnClick", "send " + Boss + "boss_golem OnClick", "wait 0.2", "show");
				Assert.Contains(Box + "Text: IDS_CGS_ERROR_148", shown);
				Assert.Contains("screen TownHome", shown);
				Assert.Null(game.Find("Battle"));
				Assert.False(Record.fights.ContainsKey("boss_golem"));

				// The server's copy of the inventory holds a ring that the game's does not.
				GameServer.SetAttribute(Me, "inventory", "{\"items\":[{\"prop_id\":\"item_ring_02\",\"count\":1}]}");
				game.Run("send " + Box + "OK OnClick", "wait 0.1");
				Picker(game);
				// The mismatch between the two inventories blocks the fight with an equipment
				// error.
				Assert.Contains(Box + "Text: IDS_EQUIPMENT_ILLEGAL", game.Run("send " + Boss + "boss_golem OnClick", "wait 0.2", "show"));
				Assert.Null(game.Find("Battle"));

				// Emptying the server's inventory clears the mismatch, so the next pick starts a
				// battle.
				GameServer.SetAttribute(Me, "inventory", "{\"items\":[]}");
				game.Run("send " + Box + "OK OnClick", "wait 0.1");
				Picker(game);
				game.Run("send " + Boss + "boss_dragon OnClick", "wait 0.2");
				Assert.NotNull(game.Find("Battle"));
			}
		}

		// The device's back key: the newest layer's handler, as BackKeyManager runs it on Escape.
		private static void BackKey(TestGame game)
		{
			// Calls the top layer's handler directly, and the wait lets the screen change settle
			// before the caller checks it.
			BackKeyManager.Instance.Top()._onBack();
			game.Run("wait 0.2");
		}

		[Fact]
		public void TheBackKeyLeadsFromThePickerAndTheStoreThroughTheLobbyToTheTown()
		{
			using (var game = new TestGame())
			{
				game.Run("wait 0.1");
				// The town's back-key depth is the baseline that the round trips below must return
				// to.
				int town = BackKeyManager.Instance.Depth;
				game.Run("send RaidBossEventManager RequestEventInfo", "wait 0.2");
				// The wait for the next fight ends while the picker shows, and the bosses come again.
				Record.cooldownUntil = DateTime.UtcNow.AddSeconds(2);
				Assert.Contains("UISelectBoss/node_fightCD", Picker(game));
				// The cooldown is set from DateTime.UtcNow, so the test sleeps in real time past
				// its 2 seconds.
				System.Threading.Thread.Sleep(2100);
				Assert.Contains("UISelectBoss/node_fightNoCD", game.Run("wait 0.2", "show"));
				BackKey(game);
				Assert.True(UIManager.Instance.IsUIOpened("UIRaidBossMain"));
				BackKey(game);
				Assert.True(UIManager.Instance.IsUIOpened("TownHome"));
				// Two back presses from the picker pop exactly the layers that the lobby and the
				// picker added.
				Assert.Equal(town, BackKeyManager.Instance.Depth);

				game.Run("send RaidBossEventManager RequestEventInfo", "wait 0.2", "send UIRaidBossMain/btn_store OnClick", "wait 0.3");
				// Opening the store adds exactly one layer on top of the lobby.
				Assert.Equal(town + 1, BackKeyManager.Instance.Depth);
				BackKey(game);
				Assert.True(UIManager.Instance.IsUIOpened("UIRaidBossMain"));
				BackKey(game);
				Assert.True(UIManager.Instance.IsUIOpened("TownHome"));
				Assert.Equal(town, BackKeyManager.Instance.Depth);
			}
		}

		[Fact]
		public void WhenTheEventsTimeRunsOutThePickerSaysSoAndTheLobbyWaitsForTheNext()
		{
			using (var game = new TestGame())
			{
				game.Run("wait 0.1");
				// The event ends three seconds from now, while the picker is still open.
				GameServer.SetRaidBossEventTime(DateTime.UtcNow.AddHours(-1), DateTime.UtcNow.AddSeconds(3), DateTime.UtcNow.AddSeconds(30));
				Assert.Contains("[" + Boss + "boss_golem]", Picker(game));
				// A real sleep past the end time, since the end is set in wall-clock time.
				System.Threading.Thread.Sleep(3500);
				Assert.Contains(Box + "Text: IDS_RAIDBOSS_END", game.Run("wait 0.1", "show"));

				string shown = game.Run("send " + Box + "OK OnClick", "wait 0.1", "show");
				Assert.Contains("screen UIRaidBossMain", shown);
				Assert.DoesNotContain("lbl_eventProgress", shown);
				// The lobby now counts down under 30 seconds, toward the time that was set 30
				// seconds ahead.
				Assert.Matches(@"node_commonui/lbl_eventTimeLeft: 00:00:[0-2]\d", shown);
				// With the event over, the enter button stays disabled.
				Assert.False(game.Find("UIRaidBossMain/btn_enter").GetComponent<UIButton>().isEnabled);
			}
		}

		/// <summary>
		/// The first two rows of the soul store list, each holding one item.
		/// </summary>
		private const string Row1 = "SoulStore/List/Row1/SoulStoreItem/";
		private const string Row2 = "SoulStore/List/Row2/SoulStoreItem/";

		// The lobby's store button opens the soul store, with these soul shards and hc on both sides.
		private static string SoulStore(TestGame game, int soul, int hc)
		{
			game.Run("wait 0.1");
			// The soul shards are added on the server, while Give puts the hc on both sides.
			GameServer.AddCurrency(Me, "soul", soul);
			game.Give("hc", hc);
			return game.Run("send RaidBossEventManager RequestEventInfo", "wait 0.2", "send UIRaidBossMain/btn_store OnClick", "wait 0.3", "show");
		}

		[Fact]
		public void TheSoulStoreSellsForSoulShardsShowsAnItemsDetailAndRefreshesForHc()
		{
			using (var game = new TestGame())
			{
				string shown = SoulStore(game, 100, 15);
				// The first row is a discounted item priced in soul shards, and the second row is
				// priced in hc.
				Assert.Contains(Row1 + "_sellPrice: 20", shown);
				Assert.Contains(Row1 + "_discountIconObj", shown);
				Assert.Contains(Row2 + "_hcIcon", shown);
				Assert.Contains("SoulStore/_ssLabel: 100", shown);
				Assert.Contains("SoulStore/_refreshCostLabel: 10", shown);

				shown = game.Run("send " + Row1 + "_buyBtn OnClick", "send " + Box + "OK OnClick", "wait 0.3", "show");
				// Buying the 20-shard potions leaves 100 - 20 = 80 shards and puts 5 potions in
				// the inventory.
				Assert.Equal(80, GameServer.GetPlayer(Me).GetCurrency("soul"));
				Assert.Equal(5, Account.CurPlayerProfile._playerInventory.GetItemCount("item_potion_01"));
				Assert.Contains("SoulStore/_ssLabel: 80", shown);
				// A bought row shows a disabled buy button.
				Assert.Contains(Row1 + "_buyIcon (sprite button1_disabled)", shown);

				// Pressing a row shows its detail panel, and releasing it hides the panel again.
				shown = game.Run("send SoulStore/List/Row2/SoulStoreItem OnItemPressed", "wait 0.5", "show");
				Assert.Contains("SoulStore/_itemDetailObj/_itemDetailPanel/_name: IDS_ITEM_ARMOR_01", shown);
				Assert.DoesNotContain("_itemDetailObj", game.Run("send SoulStore/List/Row2/SoulStoreItem OnItemReleased", "show"));

				// After a paid refresh the prices change and the next refresh costs 20 instead of
				// 10.
				shown = game.Run("send SoulStore/Refresh OnClick", "send " + Box + "OK OnClick", "wait 0.3", "show");
				Assert.Equal(10, GameServer.GetPlayer(Me).hc);
				Assert.Contains(Row1 + "_sellPrice: 100", shown);
				Assert.Contains("SoulStore/_refreshCostLabel: 20", shown);
				Assert.Contains("screen UIRaidBossMain", game.Run("send SoulStore/Back OnClick", "wait 0.2", "show"));
			}
		}

		[Fact]
		public void ASoulStorePurchaseOrRefreshTheBalancesCannotPayChangesNothing()
		{
			using (var game = new TestGame())
			{
				// 10 soul shards and no hc are too little for each of the three actions below.
				SoulStore(game, 10, 0);
				// The potions cost 20 soul shards, the armour 50 hc and a refresh 10 hc: the game checks each first.
				Assert.Contains("Text: IDS_SS_NOT_ENOUGH", game.Run("send " + Row1 + "_buyBtn OnClick", "show"));
				Assert.Contains("Text: IDS_HC_NOT_ENOUGH", game.Run("send " + Box + "OK OnClick", "send " + Row2 + "_buyBtn OnClick", "show"));
				Assert.Contains("Text: IDS_HC_NOT_ENOUGH", game.Run("send " + Box + "Cancel OnClick", "send SoulStore/Refresh OnClick", "show"));

				// Another device spent the soul shards that the game still counts: the server refuses.
				GameServer.AddCurrency(Me, "soul", 490);
				// Signing in again loads the raised balance into the game, and the server then
				// drops back to 10 behind the game's back.
				game.SignInAgain();
				GameServer.AddCurrency(Me, "soul", -490);
				string shown = game.Run("send " + Box + "Cancel OnClick", "send " + Row1 + "_buyBtn OnClick", "send " + Box + "OK OnClick", "wait 0.3", "show");
				Assert.Contains("IDS_CGS_ERROR_148", shown);
				// The refused purchase changes neither balance nor inventory, and the row stays
				// buyable.
				Assert.Equal(10, GameServer.GetPlayer(Me).GetCurrency("soul"));
				Assert.Equal(0, Account.CurPlayerProfile._playerInventory.GetItemCount("item_potion_01"));
				Assert.DoesNotContain("button1_disabled", shown);
			}
		}
	}
}
