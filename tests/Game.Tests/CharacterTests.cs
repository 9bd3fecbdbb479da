/*
 * Drives the game through TestGame's scripted commands (send a UI event, wait, show the screen as
 * text) and checks both the screen dump and the server's records for the character carousel. The
 * first test keeps the data path of a run that created a monk and opens a second game on that
 * path, so the second start reads what the first one saved. The second test buys the mage unlock
 * with server hc, and its finally block clears the static unlock flag so later tests start with
 * the mage locked.
 */
using UnityEngine;
using Xunit;
using zenmetor.Telbeto;
using zenmetor.Telbeto.Server;

namespace Game.Tests
{
	public class CharacterTests
	{
		/// <summary>
		/// Both properties read the running game's singletons on every access, so they only mean
		/// something inside a TestGame's using block.
		/// </summary>
		private static AccountProfile Account { get { return PlayerInfoManager.Singleton.AccountProfile; } }
		private static string Me { get { return Gluon.Instance.playerInfo.playerId; } }

		[Fact]
		public void ANewClassStartsInTheVillageAndTheNextStartShowsItAlone()
		{
			// Declared outside the first block so the saved data's path outlives that game and
			// seeds the second one.
			string data;
			using (var game = new TestGame(enterTown: false))
			{
				data = game.DataPath;
				string shown = game.Run("wait 0.1", "show");
				Assert.Contains("screen CharacterSelection", shown);
				Assert.Contains("CharacterSelector/stage_3/stage3RoleIntro: IDS_CLASS_INTRODUCTION_WARRIOR", shown);
				Assert.Contains("CharacterSelector/stage_3/stage3RoleLevel: IDS_TEXT_NO_CHARACTER", shown);
				Assert.Contains("CharacterSelector/_hcCount: 5", shown);
				// A fresh account holds 5 hc on the server, matching the _hcCount label; the mage
				// test builds on this figure, 5 + 120 = 125.
				Assert.Equal(5, GameServer.GetCurrency(Me, "hc"));
				// The warrior's dummy faces the camera where the stage rests; the monk's a turn on.
				Transform stage = game.Find("CharacterSelector").GetComponent<CharacterSelector>().stage_3_axis;
				// Rounding before % 360 absorbs float drift in the Euler angle read back from the
				// transform.
				Assert.Equal(0, Mathf.RoundToInt(stage.localEulerAngles.y) % 360);

				shown = game.Run("send CharacterSelector/stage_3/Next OnClick", "wait 1", "show");
				Assert.Contains("CharacterSelector/stage_3/stage3RoleIntro: IDS_CLASS_INTRODUCTION_MONK", shown);
				Assert.Equal(240, Mathf.RoundToInt(stage.localEulerAngles.y) % 360);
				game.Run("send CharacterSelector/stage_3/buttonStart3 OnClick", "wait 2");
				Assert.Equal("village", LevelManager.Singleton.GetCurrentLevelData()._level);
				Assert.Null(game.Find("CharacterSelector"));
				// Finishing the village battle and tapping through the summary and rewards is what
				// brings the game to TownHome.
				game.Run("send Battle FinishLevel true", "wait 1", "send BattleSummary/TapToContinue OnClick", "send BattleRewardsUI/Continue OnClick", "wait 0.1");
				Assert.True(UIManager.Instance.IsUIOpened("TownHome"));
				// Others see the monk's gear score as the server works it out.
				Assert.Contains("\"gs\":94", GameServer.GetAttribute(Me, "playerProfile"));
			}

			// Same data path with enterTown false: the game opens at GameStart, the saved monk is
			// on stage_1, and the empty stage_3 slot is not shown.
			using (var game = new TestGame(data, false))
			{
				string shown = game.Run("wait 0.1", "show");
				Assert.Contains("screen GameStart", shown);
				Assert.DoesNotContain("screen CharacterSelection", shown);
				Assert.Contains("CharacterSelector/stage_1/stage1RoleName: IDS_CLASS_MONK", shown);
				Assert.DoesNotContain("stage_3/", shown);
				game.Run("send CharacterSelector/stage_1/buttonStart1 OnClick", "wait 2");
				Assert.True(UIManager.Instance.IsUIOpened("TownHome"));
				Assert.Null(game.Find("Battle"));
				// Starting the saved character restores the current role it was saved with, and
				// the server's profile keeps the same gear score.
				Assert.Equal(2, Account._curRole);
				Assert.Contains("\"gs\":94", GameServer.GetAttribute(Me, "playerProfile"));
			}
		}

		[Fact]
		public void TheMageIsLockedUntilBoughtWithTheServersHc()
		{
			using (var game = new TestGame(enterTown: false))
			{
				try
				{
					string shown = game.Run("wait 0.1", "send CharacterSelector/mageUnlockBtn OnClick", "show");
					Assert.Contains("CharacterSelector/stage_3/stage3RoleIntro: IDS_CLASS_INTRODUCTION_MAGE", shown);
					Assert.Contains("CharacterSelector/mageUnlockPrice: 100", shown);

					// A locked mage does not start: the player is told how to unlock it.
					shown = game.Run("send CharacterSelector/stage_3/buttonStart3 OnClick", "show");
					Assert.Contains("MessageBox/Text: The mage is locked. Finish IDS_LEVEL_1_3 or unlock it with gems.", shown);
					game.Run("send UIMessageBoxManager/MessageBox/OK OnClick", "wait 2");
					Assert.Equal(GameManager.EW_GAME_STEPS.CHARACTER_SELECT, GameManager.Instance.CurrentStep);

					// With 5 hc against the price of 100, paying produces the not-enough box
					// instead of an unlock.
					shown = game.Run("send CharacterSelector/mageUnlockPayBtn OnClick", "show");
					Assert.Contains("MessageBox/Text: IDS_HC_NOT_ENOUGH", shown);
					game.Run("send UIMessageBoxManager/MessageBox/Cancel OnClick");

					// The sign-in that brings the hc shows the carousel afresh.
					game.Give("hc", 120);
					Assert.Contains("CharacterSelector/_hcCount: 125", game.Run("show"));
					// Paying opens a confirmation, and its OK buys the unlock; the next OK closes
					// a second box, which leaves 125 - 100 = 25 hc.
					game.Run("send CharacterSelector/mageUnlockBtn OnClick", "send CharacterSelector/mageUnlockPayBtn OnClick", "send UIMessageBoxManager/MessageBox/OK OnClick", "wait 0.1");
					shown = game.Run("send UIMessageBoxManager/MessageBox/OK OnClick", "show");
					Assert.Contains("CharacterSelector/_hcCount: 25", shown);
					Assert.DoesNotContain("mageLock", shown);
					Assert.Equal(25, GameServer.GetCurrency(Me, "hc"));

					game.Run("send CharacterSelector/stage_3/buttonStart3 OnClick", "wait 2");
					Assert.Equal(GameManager.EW_GAME_STEPS.GAME_BATTLE, GameManager.Instance.CurrentStep);
					// The mage started here is saved as current role 0.
					Assert.Equal(0, Account._curRole);
				}
				finally
				{
					// The unlock lives in a static, which a fresh account does not reset.
					GameManager._mageUnlock = 0;
				}
			}
		}
	}
}
