using System.Collections;
using System.Linq;
using UnityEngine;
using Xunit;
using zenmetor.Telbeto;
using zenmetor.Telbeto.Server;
using Zenmetor.Utils;

namespace Game.Tests
{
	public class CharacterTests
	{
		private static AccountProfile Account { get { return PlayerInfoManager.Singleton.AccountProfile; } }
		private static string Me { get { return Gluon.Instance.playerInfo.playerId; } }

		// The same hard currency on the server and in the game, as after a sign-in's sync.
		private static void GiveHc(int amount)
		{
			Account.HardCurrency = GameServer.AddCurrency(Me, "hc", amount);
		}

		// The player's nickname on the server, read at a new sign-in.
		private static void SignInAs(TestGame game, string nickName)
		{
			GameServer.SetNickname(Me, nickName);
			Gluon.Instance.Disconnect();
			game.Run("send GluonManager CheckLogin", "wait 0.1");
		}

		[Fact]
		public void AClassIsChosenTheMageBoughtAndTheGameEntered()
		{
			using (var game = new TestGame())
			{
				try
				{
					game.Run("wait 0.1");
					SignInAs(game, "Hero");
					string shown = game.Run("open CharacterSelection", "wait 0.1", "show");
					Assert.Contains("CharacterSelection/stage_3/stage3NickName: Hero", shown);
					Assert.Contains("CharacterSelection/stage_3/stage3RoleIntro: IDS_CLASS_INTRODUCTION_WARRIOR", shown);
					Assert.Contains("CharacterSelection/stage_3/stage3RoleLevel: IDS_TEXT_NO_CHARACTER", shown);
					Assert.Contains("[CharacterSelection/mageUnlockBtn]", shown);

					shown = game.Run("send CharacterSelection/stage_3/Next OnClick", "wait 1", "show");
					Assert.Contains("CharacterSelection/stage_3/stage3RoleIntro: IDS_CLASS_INTRODUCTION_MONK", shown);
					Assert.DoesNotContain("mageLock", shown);

					shown = game.Run("send CharacterSelection/mageUnlockBtn OnClick", "show");
					Assert.Contains("CharacterSelection/stage_3/stage3RoleIntro: IDS_CLASS_INTRODUCTION_MAGE", shown);
					Assert.Contains("CharacterSelection/mageLock (blank)", shown);
					Assert.Contains("CharacterSelection/mageUnlockPrice: 100", shown);

					// A locked mage does not start: the player is told how to unlock it.
					shown = game.Run("send CharacterSelection/stage_3/buttonStart3 OnClick", "show");
					Assert.Contains("MessageBox/Text: The mage is locked. Finish IDS_LEVEL_1_3 or unlock it with gems.", shown);
					game.Run("send UIMessageBoxManager/MessageBox/OK OnClick", "wait 2");
					Assert.Equal(GameManager.EW_GAME_STEPS.CHARACTER_SELECT, GameManager.Instance.CurrentStep);

					GiveHc(120);
					shown = game.Run("send CharacterSelection/mageUnlockPayBtn OnClick", "show");
					Assert.Contains("MessageBox/Text: IDS_CHECK_WHEN_BUY_IAP", shown);
					shown = game.Run("send UIMessageBoxManager/MessageBox/OK OnClick", "wait 0.1", "show");
					Assert.Contains("MessageBox/Text: IDS_UNLOCK_MAGE_NOTIFICATION", shown);
					Assert.Contains("CharacterSelection/_hcCount: 20", shown);
					Assert.DoesNotContain("mageLock", shown);
					Assert.Equal(20, GameServer.GetCurrency(Me, "hc"));
					Assert.Equal(1, GameManager._mageUnlock);

					game.Run("send UIMessageBoxManager/MessageBox/OK OnClick", "send CharacterSelection/stage_3/buttonStart3 OnClick", "wait 2");
					Assert.False(UIManager.Instance.IsUIOpened("CharacterSelection"));
					Assert.Equal(GameManager.EW_GAME_STEPS.GAME_BATTLE, GameManager.Instance.CurrentStep);
					Assert.Equal(0, Account._curRole);
				}
				finally
				{
					// The unlock lives in a static, which a fresh account does not reset.
					GameManager._mageUnlock = 0;
				}
			}
		}

		[Fact]
		public void TheMageIsNotSoldShortOfItsPrice()
		{
			using (var game = new TestGame())
			{
				game.Run("wait 0.1", "open CharacterSelection", "wait 0.1", "send CharacterSelection/mageUnlockBtn OnClick");
				string shown = game.Run("send CharacterSelection/mageUnlockPayBtn OnClick", "show");
				Assert.Contains("MessageBox/Text: IDS_HC_NOT_ENOUGH", shown);
				game.Run("send UIMessageBoxManager/MessageBox/Cancel OnClick");

				// The game counts more hc than the server holds: the server refuses and says why.
				Account.HardCurrency = 150;
				GameServer.AddCurrency(Me, "hc", 60);
				shown = game.Run("send CharacterSelection/mageUnlockPayBtn OnClick", "send UIMessageBoxManager/MessageBox/OK OnClick", "wait 0.1", "show");
				Assert.Contains("MessageBox/Text: IDS_CGS_ERROR_148", shown);
				Assert.Contains("CharacterSelection/mageLock (blank)", shown);
				Assert.Equal(0, GameManager._mageUnlock);
				Assert.Equal(60, GameServer.GetCurrency(Me, "hc"));
			}
		}

		[Fact]
		public void EachClassIsSavedAndLoadedWithItsGearScores()
		{
			string dataPath;
			using (var game = new TestGame())
			{
				game.Run("wait 0.1");
				dataPath = game.DataPath;
				Account._playerProfiles[0]._currentLevel = 4;
				Account._playerProfiles[0]._playerInventory.AddItem("item_potion_01", 3);
				Account._playerProfiles[2]._used = true;
				Account._playerProfiles[2]._currentLevel = 9;
				Account._playerProfiles[2].CurrentSC = 700;
				Account._playerGS[0] = 120;
				Account._playerGS[2] = 340;
				Account._playerGSMax[2] = 400;
				Account._tournamentVp["t1"] = 12;
				Account._tournamentVp["t2"] = 30;
				game.Run("send PlayerInfoManager SelectCharacter 2", "wait 0.1");

				// Others see each class's level and gear score.
				ArrayList seen = (ArrayList)EW3Json.jsonDecode(GameServer.GetAttribute(Gluon.Instance.playerInfo.playerId, "playerProfile"));
				Assert.Equal(new[] { "4/120", "1/0", "9/340" }, new[] { 0, 1, 2 }.Select(i => ((Hashtable)seen[i])["level"] + "/" + ((Hashtable)seen[i])["gs"]).ToArray());
			}

			using (var game = new TestGame(dataPath))
			{
				string shown = game.Run("wait 0.1", "show");
				Assert.Contains("TownHome/BattleTopBar/_vpLabel: 42", shown);
				Assert.Equal(2, Account._curRole);
				Assert.Equal(2, Account.LastUsedRole);
				Assert.Equal(700, Account.SoftCurrency);
				Assert.Equal(9, Account.CurPlayerProfile.CurrentLevel);
				Assert.Equal(4, Account._playerProfiles[0].CurrentLevel);
				Assert.Equal(3, Account._playerProfiles[0]._playerInventory.GetItemCount("item_potion_01"));
				Assert.Equal(340, Account.GetCurrentGS());
				Assert.Equal(400, Account.GetCurrentGsMax());
				Assert.Equal(460, PlayerInfoManager.Singleton.LocalPlayerInfo.GetTotalGS());
				Assert.Equal(42, Account.GetTotalVp());
			}
		}
	}
}
