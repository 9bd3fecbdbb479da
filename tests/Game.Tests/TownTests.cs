/*
 * Checks the town screen by driving a fresh game that has entered the town through TestGame host
 * commands. Each test changes server or profile state, sends clicks and waits, then asserts on the
 * printed "show" text or on which screens UIManager reports open. A change made on the server,
 * such as the nickname, reaches the client only after SignInAgain.
 */
using System.Collections.Generic;
using UnityEngine;
using Xunit;
using zenmetor.Telbeto;
using zenmetor.Telbeto.Server;

namespace Game.Tests
{
	public class TownTests
	{
		[Fact]
		public void TheTownShowsThePlayerAndItsCounters()
		{
			using (var game = new TestGame())
			{
				game.Run("wait 0.2");
				// The signed-in player's id is the target of the server-side nickname and the
				// mails below.
				string me = Gluon.Instance.playerInfo.playerId;
				GameServer.SetNickname(me, "Hero");
				// Without this sign-in the client would still show its old nickname.
				game.SignInAgain();
				string ann = GameServer.CreatePlayer("Ann");
				GameServer.SendMail(ann, me, "Hi", "hello", new List<string>());
				GameServer.SendMail(ann, me, "Again", "hello", new List<string>());
				PlayerInfoManager.Singleton.AccountProfile.CurPlayerProfile.addGachaToken(EW_CONST.k_token_names[0], 2);
				// The town is left for the mailbox and entered again before "show" prints its
				// state.
				string shown = game.Run("send TownHome/_offsetTransform/Button(Mail) OnClick", "wait 0.1", "send Mailbox/Back OnClick", "wait 0.2", "show");
				Assert.True(shown.Contains("TownHome/_playerNickname: Hero"), shown);
				// Ann sent two mails, so the counter reads 2.
				Assert.Contains("TownHome/_mailNumber: 2", shown);
				Assert.Contains("TownHome/_tokenNewNumber: 2", shown);
				Assert.Contains("[TownHome/_dailyBonusBtnObj]", shown);
			}
		}

		[Fact]
		public void TheTownsButtonsOpenTheirScreensAndComeBack()
		{
			using (var game = new TestGame())
			{
				// Opening the Store closes TownHome, which is asserted next.
				game.Run("wait 0.2", "send TownHome/_offsetTransform/Button(Store) OnClick", "wait 0.2");
				Assert.True(UIManager.Instance.IsUIOpened("Store"));
				Assert.False(UIManager.Instance.IsUIOpened("TownHome"));
				game.Run("send Store/_backButton OnClick", "wait 0.2");
				Assert.True(UIManager.Instance.IsUIOpened("TownHome"));

				game.Run("send TownHome/_offsetTransform/Button(Mail) OnClick", "wait 0.1");
				Assert.True(UIManager.Instance.IsUIOpened("Mailbox"));
			}
		}

		[Fact]
		public void OnceUnlockedTheSurvivalAndPvPButtonsShowWithoutTheirLocksAndOpenTheirModes()
		{
			using (var game = new TestGame())
			{
				// Level 3-1 finished opens the tower; the PvP tournament asks for no gear score.
				game.Run("wait 0.2", "send LevelManager SetLevelFinished level_3_1",
					"send TownHome/_offsetTransform/Button(Leaderboard) OnClick", "wait 0.2", "send ScoreBoard/Back OnClick", "wait 0.2");
				string shown = game.Run("show");
				// The two buttons must print on consecutive lines, PvP first, with exactly this
				// indentation.
				Assert.Contains("[TownHome/Button(PvP)]\n  [TownHome/Button(Survival)]\n", shown);
				Assert.DoesNotContain("LockIcon", shown);
				game.Run("send TownHome/Button(Survival) OnClick", "wait 0.3");
				Assert.True(UIManager.Instance.IsUIOpened("UISurvivalMode"));
			}
		}

		[Fact]
		public void ALockedModeShowsItsUnlockMessage()
		{
			using (var game = new TestGame())
			{
				// Level 3-1 is not finished here, so the lock icon is still present and takes the
				// click.
				string shown = game.Run("wait 0.2", "send TownHome/Button(Survival)/_survivalModeLockIcon OnClick", "wait 0.1", "show");
				Assert.Contains("MessageBox/Text: IDS_ENDLESS_MODE_UNLOCK_DESC", shown);
				Assert.False(UIManager.Instance.IsUIOpened("UISurvivalMode"));
			}
		}
	}
}
