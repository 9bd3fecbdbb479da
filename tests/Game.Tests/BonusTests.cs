/*
 * Drives the whole game through TestGame command scripts and checks the text they return, the
 * game's singletons, the test server (GameServer) and PlayerPrefs. The commands wait for game
 * seconds, send a message to an object by its path, and show the screen. The tests cover Play
 * Games gifts and wishes being listed and claimed against a daily quota, and the starter daily
 * bonus being claimed once a day and not asked for once over. They also cover reminders scheduled
 * on the Pacific day when the game is paused, and hard currency spending that raises the tiered
 * spender level until the campaign ends. Each test builds its own TestGame in a using block; one
 * test starts a second game on the first one's data folder.
 */
using System;
using System.Collections;
using System.Globalization;
using System.Text.RegularExpressions;
using UnityEngine;
using Xunit;
using zenmetor.Telbeto;
using zenmetor.Telbeto.Server;

namespace Game.Tests
{
	public class BonusTests
	{
		/// <summary>
		/// The signed-in player's id as the game holds it; the GameServer calls below look that
		/// player up by it.
		/// </summary>
		private static string Me { get { return Gluon.Instance.playerInfo.playerId; } }
		private static StarterDailyBonusManager Bonus { get { return StarterDailyBonusManager.Instance; } }

		[Fact]
		public void ReceivedGiftsAreListedAndClaimed()
		{
			using (var game = new TestGame())
			{
				// With the stub Time's 0.05 s step, a wait of 0.1 s is two frames, so the game's
				// scripts have started before any request arrives.
				game.Run("wait 0.1");
				PlayGamesManager.SignInForTest("me-play", "Me");
				GameRequest gift = PlayGamesManager.ReceiveRequestForTest(RequestType.GIFT_REQUEST, "ann-play", "Ann", "IRON_TOKEN");
				PlayGamesManager.ReceiveRequestForTest(RequestType.WISH_REQUEST, "bob-play", "Bob", "HEALTH_POTION");
				// A wish sent by the signed-in player's own account: the inbox text asserted below
				// lists only Ann's gift and Bob's wish, so this one is not shown.
				PlayGamesManager.ReceiveRequestForTest(RequestType.WISH_REQUEST, "me-play", "Me", "ENERGY_POTION");
				string shown = game.Run("wait 0.1", "show");
				// The pending requests first raise a message box; its Yes button opens the gifting
				// screen whose inbox label is checked next.
				Assert.Contains("MessageBox/Text: IDS_GOOGLE_GIFT_PENDING", shown);
				shown = game.Run("send UIMessageBoxManager/MessageBox/Yes OnClick", "wait 0.1", "show");
				Assert.Contains("UIGoogleGifting/_inboxLabel: Ann sent you a gift: IRON_TOKEN\nBob wishes for HEALTH_POTION\n", shown);

				// The badge counts what the last refresh (one a second) found.
				Assert.Contains("=> 2", game.Run("send AndroidGoogleGiftingManager NumNotifications"));
				// Cy's gift arrives between refreshes, so the count stays 2 until a wait of 1.1 s
				// passes a refresh, which then finds 3 (Ann, Bob, Cy).
				GameRequest potion = PlayGamesManager.ReceiveRequestForTest(RequestType.GIFT_REQUEST, "cy-play", "Cy", "HEALTH_POTION");
				Assert.Contains("=> 2", game.Run("send AndroidGoogleGiftingManager NumNotifications"));
				Assert.Contains("=> 3", game.Run("wait 1.1", "send AndroidGoogleGiftingManager NumNotifications"));

				PlayGamesManager.AcceptInInboxForTest(gift);
				// Accepting in the inbox alone changes nothing on screen; the claim appears when
				// the game gets OnApplicationPause(false), the message for coming back from the
				// background.
				shown = game.Run("send AndroidGoogleGiftingManager OnApplicationPause false", "show");
				Assert.Contains("MessageBox/Text: Ann sent you an iron token.", shown);
				// The quota title is read before the claim, hence 0 of 3; after the claim,
				// PlayerPrefs holds 1 under the quota key.
				Assert.Contains("MessageBox/Title: Gifts claimed today: 0 of 3", shown);
				shown = game.Run("send UIMessageBoxManager/MessageBox/Yes OnClick", "show");
				Assert.Contains("MessageBox/Title: You got 1 token(s).", shown);
				game.Run("send UIMessageBoxManager/MessageBox/OK OnClick", "wait 0.1");
				// The iron token gift arrives as one token_wood, both in the local profile and in
				// the server's warrior_token attribute.
				Assert.Equal(1, PlayerInfoManager.Singleton.AccountProfile.CurPlayerProfile.getGachaTokenAmount("token_wood"));
				Assert.Contains("\"token_wood\":1", GameServer.GetAttribute(Me, "warrior_token"));
				Assert.Equal(1, PlayerPrefs.GetInt(AndroidGoogleGiftingManager.DailyQuotaConsumed));

				// Reopening the inbox shows Ann's claimed gift gone and Cy's newer one listed; no
				// accepted request is left waiting.
				shown = game.Run("send UIGoogleGifting/Inbox OnClick", "show");
				Assert.Contains("UIGoogleGifting/_inboxLabel: Cy sent you a gift: HEALTH_POTION\nBob wishes for HEALTH_POTION\n", shown);
				Assert.Empty(PlayGamesManager.GetAcceptedRequests());

				// A potion gift claimed by a player who has none of that potion.
				PlayerInventory inventory = PlayerInfoManager.Singleton.AccountProfile.CurPlayerProfile._playerInventory;
				PlayGamesManager.AcceptInInboxForTest(potion);
				PlayGamesManager.AcceptInInboxForTest(PlayGamesManager.ReceiveRequestForTest(RequestType.GIFT_REQUEST, "dee-play", "Dee", "ENERGY_POTION"));
				// One claim round: come back from pause, confirm, then dismiss the result. Two
				// rounds leave one hp potion, one mp potion and the quota at 3, the daily limit
				// shown earlier.
				string claim = "send AndroidGoogleGiftingManager OnApplicationPause false|send UIMessageBoxManager/MessageBox/Yes OnClick|send UIMessageBoxManager/MessageBox/OK OnClick";
				game.Run(claim.Split('|'));
				Assert.Equal(1, inventory.GetItemCount("potion_hp"));
				game.Run(claim.Split('|'));
				Assert.Equal(1, inventory.GetItemCount("potion_mp"));
				Assert.Equal(3, PlayerPrefs.GetInt(AndroidGoogleGiftingManager.DailyQuotaConsumed));
			}
		}

		[Fact]
		public void TodaysRewardIsClaimedOnceAndClaimedDaysShow()
		{
			using (var game = new TestGame())
			{
				game.Run("wait 0.1");
				// The player was made two days ago and claimed the first day.
				ServerPlayer player = GameServer.GetPlayer(Me);
				player.createTime = DateTime.UtcNow.AddDays(-2);
				player.starterDaysClaimed.Add(1);
				string shown = game.Run("send TownHome/_dailyBonusBtnObj OnClick", "wait 0.1", "show");
				// Made two days ago, so Day 3 is today and shows the claim effect, Day 1 shows its
				// claimed flag, and Day 2, passed unclaimed, has no effect and a disabled button.
				Assert.Contains("StarterDailyBonus/Day1/_claimFlagObj (blank)", shown);
				Assert.DoesNotContain("StarterDailyBonus/Day2/_claimEffObj", shown);
				Assert.Contains("StarterDailyBonus/Day3/_dragPanel/_itemGrid/StarterPackItem/_hcIcon (blank)", shown);
				Assert.Contains("StarterDailyBonus/Day3/_dragPanel/_itemGrid/StarterPackItem/_valueLabel: x10", shown);
				Assert.Contains("StarterDailyBonus/Day3/_claimEffObj (blank)", shown);
				Assert.Contains("StarterDailyBonus/Day7/_labeTile: Day 7", shown);
				Assert.False(game.Find("StarterDailyBonus/Day2/_claimBtnObj").GetComponent<UIImageButton>().isEnabled);

				shown = game.Run("send StarterDailyBonus/Day3/_claimBtnObj OnClick", "wait 0.1", "show");
				Assert.Contains("StarterDailyBonus/Day3/_claimFlagObj (blank)", shown);
				// The profile and the server agree on the hard currency total after the claim.
				Assert.Equal(15, PlayerInfoManager.Singleton.AccountProfile.HardCurrency);
				Assert.Equal(15, GameServer.GetCurrency(Me, "hc"));

				// A second claim the same day: the server refuses and the game shows why.
				shown = game.Run("send StarterDailyBonusManager ClaimBonus", "wait 0.1", "show");
				Assert.Contains("MessageBox/Text: IDS_CGS_ERROR_601", shown);
				// The refused claim leaves the total at the same 15.
				Assert.Equal(15, PlayerInfoManager.Singleton.AccountProfile.HardCurrency);
			}
		}

		[Fact]
		public void OnceOverTheBonusIsNotAskedForAgain()
		{
			string dataPath;
			using (var game = new TestGame())
			{
				game.Run("wait 0.1");
				// Eight days old, past Day 1 to Day 7, so Init finds the bonus over.
				GameServer.GetPlayer(Me).createTime = DateTime.UtcNow.AddDays(-8);
				game.Run("send StarterDailyBonusManager Init", "wait 0.1");
				Assert.False(Bonus.IsActive);
				// The data folder is kept so the second game starts with whatever the first left
				// there when it quit.
				dataPath = game.DataPath;
				game.Run("quit");
			}

			using (var game = new TestGame(dataPath))
			{
				// A new player on the server, whose bonus would run: the game does not ask.
				game.Run("wait 0.1");
				Assert.False(Bonus.IsActive);
				// HasGetState stays false, showing the bonus state was never asked for; the button
				// still opens the Daily Bonus UI.
				Assert.False(Bonus.HasGetState);
				game.Run("send TownHome/_dailyBonusBtnObj OnClick", "wait 0.1");
				Assert.Equal("Daily Bonus", UIManager.Instance.CurrentUI);
			}
		}

		[Fact]
		public void GoingToTheBackgroundSchedulesTheEventsRemindersOnThePacificDayWhateverTheMachinesZone()
		{
			string zone = Environment.GetEnvironmentVariable("TZ");
			// On Unix, .NET picks the local zone from TZ, and ClearCachedData makes
			// TimeZoneInfo.Local read it again; the finally block restores both so other tests
			// keep the machine's zone.
			Environment.SetEnvironmentVariable("TZ", "America/Los_Angeles");
			TimeZoneInfo.ClearCachedData();
			try
			{
				using (var game = new TestGame())
				{
					game.Run("wait 0.1", "send TownHome/_dailyBonusBtnObj OnClick", "wait 0.1");
					// The Pacific clock taken as UTC minus eight hours. At 22:00:00 Pacific the
					// expected delay to midnight is 7200 s, and the range below accepts 7190 to
					// 7200.
					DateTime pacific = DateTime.UtcNow.AddHours(-8);
					string shown = game.Run("pause");
					// The next pack comes at the end of the Pacific day.
					double delay = double.Parse(Regex.Match(shown, @"in ([\d.]+) s: IDS_LOCAL_NOTICE_PACK_AVAILABLE").Groups[1].Value, CultureInfo.InvariantCulture);
					Assert.InRange(delay, (pacific.Date.AddDays(1) - pacific).TotalSeconds - 10, (pacific.Date.AddDays(1) - pacific).TotalSeconds);
					Assert.Contains(": IDS_LOCAL_NOTICE_TIERD_SPENDER_HC_1", shown);
					// Going again schedules them anew, in place of the old ones.
					int count = ANotificationManager.Notifications.Count;
					game.Run("resume", "wait 0.1", "pause");
					Assert.Equal(count, ANotificationManager.Notifications.Count);
				}
			}
			finally
			{
				Environment.SetEnvironmentVariable("TZ", zone);
				TimeZoneInfo.ClearCachedData();
			}
		}

		// A reward row of the tiered spender screen, by its place in the list.
		private static string Row(int index)
		{
			// The index is formatted as upper-case hex, right-aligned in 16 characters padded with
			// spaces: Row(4) gives 15 spaces then "4", and Row(10) gives 15 spaces then "A".
			return "TierSpenderHc/RewardPanel/_rewardGrid/" + string.Format("{0,16:X}", index);
		}

		[Fact]
		public void SpendingHcReachesATierUntilTheCampaignEnds()
		{
			using (var game = new TestGame())
			{
				string shown = game.Run("wait 0.2", "show");
				// Before any spend, the HUD shows level 0 and a countdown in days, hours and
				// minutes.
				Assert.Contains("TownHome/TierSpenderHcHud/_hcLvLabel: Lv0", shown);
				Assert.Matches(@"TownHome/TierSpenderHcHud/_countDownLabel: \d+d\d+h\d+m", shown);
				shown = game.Run("send TownHome/_tierSpenderHcBtnObj OnClick", "wait 0.1", "show");
				Assert.Contains("TierSpenderHc/_totalPoint: 0", shown);
				Assert.Contains(Row(0) + "/ApLabel: 300", shown);
				Assert.Contains(Row(4) + "/_nextIcon (blank)", shown);
				Assert.Contains("/_itemNameLabel: IDS_ITEM_SWORD_01", shown);
				Assert.DoesNotContain("IDS_ITEM_STAFF_01", shown);
				Assert.Contains("/_valueLabel: x5000", shown);

				// Hard currency spent in the store counts toward the tiers.
				game.Give("hc", 100);
				game.Run("send TierSpenderHc/Back OnClick", "send TownHome/_offsetTransform/Button(Store) OnClick", "wait 0.1");
				game.Run("send Store/_uiGrid/StoreItemring_pack/_buyButton OnClick", "send UIMessageBoxManager/MessageBox/OK OnClick", "wait 0.1");
				// Ten game seconds are 200 frames at 0.05 s, enough for the town HUD to show the
				// new level.
				shown = game.Run("send Store OnBack", "wait 10", "show");
				Assert.Contains("TownHome/TierSpenderHcHud/_hcLvLabel: Lv1", shown);
				Assert.Contains("TownHome/_tierSpenderHcTipObj (blank)", shown);
				// The level circle is filled to 0.1, compared to two decimal places.
				Assert.Equal(0.1f, game.Find("TownHome/TierSpenderHcHud/_lvCircle").GetComponent<UISprite>().fillAmount, 2);
				shown = game.Run("send TownHome/_tierSpenderHcBtnObj OnClick", "wait 0.1", "show");
				// With 60 points, row 4 now shows as reached and row 2 as next.
				Assert.Contains("TierSpenderHc/_totalPoint: 60", shown);
				Assert.Contains(Row(4) + "/_reachIcon (blank)", shown);
				Assert.Contains(Row(2) + "/_nextIcon (blank)", shown);
				// The reward is mailed: the first mail fetched names money as its prop_id.
				Assert.Matches("\"prop_id\": ?\"money\"", GameServer.GetMail(Me, 0, 20, false, null)[0].body);

				// The campaign is over, and the server names none: the HUD runs out and its button says so.
				GameServer.RegisterOp("campaign", "state", request => new Hashtable { { "op_type", "state" } });
				shown = game.Run("send TierSpenderHc/Back OnClick", "wait 0.1", "show");
				Assert.Contains("TownHome/TierSpenderHcHud/_countDownLabel: 0d0h0m", shown);
				shown = game.Run("send TownHome/_tierSpenderHcBtnObj OnClick", "show");
				Assert.Contains("MessageBox/Text: IDS_TIER_SPENDER_HC_END", shown);
				shown = game.Run("send UIMessageBoxManager/MessageBox/OK OnClick", "show");
				Assert.DoesNotContain("[TownHome/_tierSpenderHcBtnObj]", shown);
			}
		}
	}
}
