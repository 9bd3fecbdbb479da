/*
 * Drives the game through TestGame, whose Run takes script commands ("wait" seconds, "open" a
 * screen, "send" path, method and arguments, "show") and returns the text of the last "show"; the
 * asserts search that text and also read GameServer's records and the game's singletons. Each test
 * builds its own TestGame in a using block and disposes of it at the end. The helpers set things
 * up in an order the screens need: OpenLevel sets WorldMapController's statics before EnterLevel
 * opens, SpendEnergy rewrites the server's energy after a first wait, and OpenTowerMap marks level
 * 3-1 finished through PlayerPrefs before the tower is entered.
 */
using System.Collections;
using System.Linq;
using UnityEngine;
using Xunit;
using zenmetor.Telbeto;
using zenmetor.Telbeto.Server;

namespace Game.Tests
{
	/// <summary>Entering a level, its summary, the survival mode's towers, the battle's spawning and the tutorials.</summary>
	public class LevelTests
	{
		/// <summary>
		/// A path prefix: the item id or "money" is appended to reach one cell of the level
		/// screen's loot grid.
		/// </summary>
		private const string Loot = "EnterLevel/_nodeLoot/LootList/grid/loot_item_";
		private const string Map = "UISurvivalMode/_panels1/_mapParentNode/SurvivalMap";
		private const string Levels = "WorldMapHome/Levels/";
		/// <summary>
		/// A whole command rather than a path, so it goes straight into Run as the tap on the
		/// town's world map button.
		/// </summary>
		private const string WorldMap = "send TownHome/_offsetTransform/Button(WorldMap) OnClick";

		/// <summary>
		/// Both properties are read on each use, so they see the current player and profile.
		/// </summary>
		private static string Me { get { return Gluon.Instance.playerInfo.playerId; } }
		private static PlayerProfile Profile { get { return PlayerInfoManager.Singleton.AccountProfile.CurPlayerProfile; } }

		// The level picked on the world map, and its screen once the server has told its cost.
		private static string OpenLevel(TestGame game, string level)
		{
			// The statics are set before "open EnterLevel" so the screen reads this level and
			// difficulty 0 when it opens; the 0.2 s wait after the open gives the server's cost
			// reply time to arrive before "show".
			WorldMapController.LevelName = level;
			WorldMapController.DifficultyLevel = 0;
			return game.Run("wait 0.1", "open EnterLevel", "wait 0.2", "show");
		}

		// Too little energy for the level: 3 points of normal energy on the server, filling from now.
		private static void SpendEnergy(TestGame game)
		{
			// The game runs 0.1 s first; only then are the server's normal energy and its refill
			// time overwritten.
			game.Run("wait 0.1");
			GameServer.GetPlayer(Me).energy["normal"] = 3;
			GameServer.GetPlayer(Me).energyTime["normal"] = System.DateTime.UtcNow;
		}

		// The tower (opened by level 3-1) shown as the town's tip opens it, its first checkpoint picked and entered if the rules were read.
		private static void OpenTowerMap(TestGame game, bool enter)
		{
			PlayerPrefs.SetInt("LevelFinished_level_3_1", 1);
			// With enter true the rules count as read, so the Enter tap goes straight in; with
			// false the rules' box comes up instead, and the caller taps Enter itself.
			TowerManager.Instance.SetTowerTutorialFinised(enter);
			game.Run("send UISurvivalMode EnterCertainTower tower_0", "wait 0.2", "send " + Map + "/Checkpoint0 OnClick");
			if (enter) game.Run("send " + Map + "/Checkpoint0/_externalScale/Enter OnClick", "wait 0.2");
		}

		[Fact]
		public void TheLevelScreenShowsItsLootCostAndShieldsAndStartsAtThePickedDifficulty()
		{
			using (var game = new TestGame())
			{
				// Set before the screen opens, so it starts at this difficulty; the shields1 taps
				// below still pick the second shield.
				Profile._difficultyLevel = 1;
				string shown = OpenLevel(game, "level_1_3");
				Assert.Contains(Loot + "money/_lbl_count: x120", shown);
				Assert.Contains(Loot + "item_sword_01/_lbl_desc: IDS_ITEM_SWORD_01_DES", shown);
				Assert.Contains("EnterLevel/_energyNeeded: X4", shown);
				// A cell held half a second shows the item's detail; let go, it closes.
				shown = game.Run("send " + Loot + "item_sword_01 OnItemPressed", "wait 0.6", "show");
				Assert.Contains("detailUICtrl/_name: IDS_ITEM_SWORD_01", shown);
				Assert.DoesNotContain("detailUICtrl", game.Run("send " + Loot + "item_sword_01 OnItemReleased", "show"));
				// A tap picks the second shield's difficulty; a second tap on it starts the level there.
				shown = game.Run("send EnterLevel/shieldHolder/shields1 OnClick", "wait 0.1", "show");
				Assert.Contains("EnterLevel/_name: IDS_LEVEL_1_3 (suggested level 20)", shown);
				Assert.Contains("EnterLevel/_energyNeeded: X6", shown);
				Assert.Contains(Loot + "item_armor_01/", shown);
				game.Run("send EnterLevel/shieldHolder/shields1 OnClick", "wait 0.2");
				// The second tap on the same shield starts the level at its difficulty; 14 is what
				// the server holds after the start has charged the shown X6 cost.
				Assert.Equal(1, LevelManager.Singleton.CurrentDifficultyLevel);
				Assert.Equal(14, GameServer.GetPlayer(Me).energy["normal"]);
			}
		}

		[Fact]
		public void TheWorldMapsPickedLevelStartsAndItsWinLeadsBackToTheTown()
		{
			using (var game = new TestGame())
			{
				string shown = game.Run("wait 0.1", WorldMap, "show");
				Assert.Contains(Levels + "level_1_3/State: NEW_UNLOCK", shown);
				Assert.Contains(Levels + "level_3_1/State: LOCKED", shown);
				Assert.DoesNotContain("raid_1", shown);
				shown = game.Run("send " + Levels + "level_1_3 OnClick", "wait 0.2", "show");
				Assert.Contains(Loot + "money/_lbl_count: x120", shown);
				Assert.Contains("EnterLevel/_energyNeeded: X4", shown);
				// "wait 60" advances a minute of fixed frames before the win is forced through
				// FinishLevel true.
				game.Run("send EnterLevel/_startButtonWithEnergy OnClick", "wait 60", "send Battle FinishLevel true", "wait 0.1");
				game.Run("send BattleSummary/TapToContinue OnClick", "send BattleRewardsUI/Continue OnClick", "wait 0.1");
				// The chat and bundle download screens are filtered out, so the check is that
				// TownHome is the only other UI left open.
				Assert.Equal(new[] { "TownHome" }, UIManager.Instance.OpenedUIs.Select(ui => ui.name).Where(n => n != "UITownChat" && n != "UIBundleDownload"));
				shown = game.Run(WorldMap, "show");
				// The same level reads as passed with three stars, and level 3-1, locked before,
				// is now unlocked.
				Assert.Contains(Levels + "level_1_3/State: PSSSED_THREE_STARS", shown);
				Assert.Contains(Levels + "level_3_1/State: NEW_UNLOCK", shown);
			}
		}

		[Fact]
		public void TheWorldMapRefusesALockedLevelAndPreviewsALevelsLoot()
		{
			using (var game = new TestGame())
			{
				game.Run("wait 0.1", WorldMap, "send " + Levels + "level_3_1 OnClick", "wait 0.2");
				// The start tap on a locked level shows the lock hint and builds no Battle object.
				string shown = game.Run("send EnterLevel/_startButtonWithEnergy OnClick", "wait 0.2", "show");
				Assert.Contains("EnterLevel/lockHint/Text: IDS_LEVEL_LOCKED", shown);
				Assert.Null(game.Find("Battle"));
				game.Run("send EnterLevel/_backButton OnClick", "wait 0.1");
				Assert.Equal("WorldMapHome", UIManager.Instance.CurrentUI);
				// Null here means leaving the screen left no handler on the account's hard
				// currency event.
				Assert.Null(PlayerInfoManager.Singleton.AccountProfile._OnHardCurrencyChanged);
				shown = game.Run("send " + Levels + "level_1_3/Loot OnClick", "show");
				Assert.Contains("LevelLootPreview/LootList/grid/loot_item_money/_lbl_count: x120", shown);
				Assert.Contains("LevelLootPreview/LootList/grid/loot_item_item_sword_01/_bg_itemRarity (sprite bg_green)", shown);
				// A cell held there has no level screen to show its detail on.
				const string sword = "send LevelLootPreview/LootList/grid/loot_item_item_sword_01 ";
				// The whole press, hold and release must print no error.
				Assert.DoesNotContain("Error", game.Run(sword + "OnItemPressed", "wait 0.6", sword + "OnItemReleased"));
				game.Run("send LevelLootPreview/Back OnClick", "send WorldMapHome/Back OnClick");
				Assert.True(UIManager.Instance.IsUIOpened("TownHome"));
				Assert.False(UIManager.Instance.IsUIOpened("WorldMapHome"));
			}
		}

		[Fact]
		public void AWonLevelsSummaryGradesItsTimeAndRecordsTheGrade()
		{
			using (var game = new TestGame())
			{
				OpenLevel(game, "level_1_3");
				// 150 s of play shows as 02:30 against a 01:40 standard time; that grade is
				// grade_1, and the profile records two stars.
				string shown = game.Run("send EnterLevel/_startButtonWithEnergy OnClick", "wait 150", "send Battle FinishLevel true", "wait 0.1", "show");
				Assert.Contains("BattleSummary/_completeTime: 02:30", shown);
				Assert.Contains("BattleSummary/_standardTime2: 01:40", shown);
				Assert.Equal("grade_1", game.Find("BattleSummary/_grade").GetComponent<UITexture>().mainTexture.name);
				Assert.Equal(EW_LEVEL_STATE.PSSSED_TWO_STARS, Profile.GetLevelState("level_1_3", 0));
				game.Run("send BattleSummary/TapToContinue OnClick");
				Assert.Equal("BattleRewardsUI", UIManager.Instance.CurrentUI);
			}
		}

		[Fact]
		public void ANewTowerCheckpointShowsItsRewardsOnCoversBeforeItUnlocks()
		{
			using (var game = new TestGame())
			{
				game.Run("wait 0.1");
				int hc = GameServer.GetCurrency(Me, "hc");
				OpenTowerMap(game, true);
				// The map closed as its back button closes it.
				Assert.Equal(0, BackKeyManager.Instance.Depth);
				Assert.Null(PlayerInfoManager.Singleton.AccountProfile._OnHardCurrencyChanged);
				// JumpToWaveEnd skips to the end of the wave, so FinishLevel can win the
				// checkpoint at once.
				string shown = game.Run("send EndlessLevel JumpToWaveEnd", "send Battle FinishLevel true", "wait 0.1", "show");
				Assert.Contains("boardEndlessLevel2/labelItemName: IDS_ITEM_HARD_CURRENCY x 5", shown);
				// The 5 hard currency of the first cover's label reaches the account as well as
				// the board.
				Assert.Equal(hc + 5, PlayerInfoManager.Singleton.AccountProfile.HardCurrency);
				shown = game.Run("send BattleSummary/boardEndlessLevel2/_rewardRoot/Cover02 OnClick", "show");
				Assert.Contains("boardEndlessLevel2/labelItemName: IDS_ITEM_RING_02 x 1", shown);
				// The first tap puts the covers away and unlocks the checkpoint; the next goes on.
				shown = game.Run("send BattleSummary/TapToContinue OnClick", "show");
				Assert.DoesNotContain("_rewardRoot", shown);
				// The checkpoint's number shows after 1.1 s, 22 frames at the fixed step.
				Assert.Contains("Checkpoint/labelCheckpoint: 10", game.Run("wait 1.1", "show"));
				game.Run("send BattleSummary/TapToContinue OnClick", "send BattleRewardsUI/Continue OnClick", "wait 0.1");
				Assert.True(UIManager.Instance.IsUIOpened("TownHome"));
				Assert.Null(game.Find("Battle"));
			}
		}

		[Fact]
		public void TheSurvivalModeMapsATowersCheckpointsWithFriendsAndRanks()
		{
			using (var game = new TestGame())
			{
				game.Run("wait 0.1");
				string ann = GameServer.CreatePlayer("Ann");
				GameServer.AddFriends(Me, ann);
				// Ann's best of 7 on tower_0 is what the friend list shows below as "Wave 7".
				GameServer.GetPlayer(ann).towerBest["tower_0"] = 7;
				GameServer.SetLeaderboardEntry("survival_tower_0", ann, 7, "Ann");
				PlayerPrefs.SetInt("LevelFinished_level_3_1", 1);
				// The class selection downloaded the survival world's bundles in the background.
				string shown = game.Run("send TownHome/Button(Survival) OnClick", "wait 0.2", "show");
				Assert.Contains("_grid/TowerItem0/_towerName: IDS_TOWER_NAME_0", shown);
				shown = game.Run("send UISurvivalMode/_panels0/_draggablePanel/_grid/TowerItem0/_btnMsg OnClick", "wait 0.2", "show");
				Assert.Contains(Map + "/Checkpoint3/_levelNumber: 15", shown);
				Assert.Contains("[" + Map + "/Checkpoint1/_friendListButton]", shown);
				// Rank rows are named by their place in hex padded to 16 characters, so row 1 is
				// fifteen spaces and then "1".
				Assert.Contains("_entryGrid/               1/_nameLbl: Ann", shown);
				shown = game.Run("send " + Map + "/Checkpoint1/_friendListButton OnClick", "show");
				Assert.Contains("_friendListGrid/FriendWaveItem0/_wave: Wave 7", shown);
				// Scrolled up, the checkpoint that leaves the bottom comes back on top as the next one.
				shown = game.Run("send UISurvivalMode/_friendsListPanel/Close OnClick", "send " + Map + " MoveRelative 0,-200,0", "wait 0.1", "show");
				Assert.Contains(Map + "/Checkpoint0/_levelNumber: 20", shown);
			}
		}

		[Fact]
		public void TheTowerRulesLeadIntoTheServersWaves()
		{
			using (var game = new TestGame())
			{
				game.Run("wait 0.1");
				// The tower's rules before its first entry: read and ticked, they let the player in, and the server hands out the waves.
				OpenTowerMap(game, false);
				string shown = game.Run("send " + Map + "/Checkpoint0/_externalScale/Enter OnClick", "show");
				Assert.Contains("UIMessageBoxManager/TowerTutorialText/Text: IDS_TOWER_TUTORIAL_TEXT", shown);
				// Entering through the rules takes the tower's energy from 5 to 3.
				Assert.Equal(5, TowerManager.Instance.EnergyPoint);
				game.Run("send UIMessageBoxManager/TowerTutorialText OnActivateWarn true", "send UIMessageBoxManager/TowerTutorialText/OK OnClick", "wait 0.2");
				Assert.True(TowerManager.Instance.IsTowerTutorialFinished());
				Assert.Equal(3, TowerManager.Instance.EnergyPoint);
				// The server's answer gives waves numbered 1 to 10, and the current wave's enemies
				// in this order.
				Assert.Equal(Enumerable.Range(1, 10), EndlessLevel._waves.Select(w => w._waveIndex));
				Assert.Equal(new[] { "goblin_grunt", "goblin_archer", "wolf" }, EndlessLevel.CurWave._enemys.Select(e => e._enemyId));
			}
		}

		[Fact]
		public void TooLittleEnergyLeavesTheStartButtonOff()
		{
			using (var game = new TestGame())
			{
				SpendEnergy(game);
				string shown = OpenLevel(game, "level_1_3");
				// The regex accepts a refill timer of 04:xx or 05:xx, since the refill time was
				// set only just before.
				Assert.Matches(@"EnergyCounter\(Clone\)/Timer: 0[45]:\d\d", shown);
				game.Run("send EnterLevel/_startButtonWithEnergy OnClick", "wait 0.2");
				Assert.Equal("EnterLevel", UIManager.Instance.CurrentUI);
				// The refused start leaves the server's 3 points unspent.
				Assert.Equal(3, GameServer.GetPlayer(Me).energy["normal"]);

				// A level costing an energy that the player has no counter of can't start either.
				GameServer.RegisterOp("energy", "level_info", r => new Hashtable { { "level", new Hashtable {
					{ "energy_type", new ArrayList { "event", "event", "event" } }, { "energy_cost", new ArrayList { 1, 1, 1 } } } } });
				// The screen is closed and opened again so it fetches the new cost before the
				// start tap.
				shown = game.Run("send EnterLevel/_backButton OnClick", "wait 0.1", "open EnterLevel", "wait 0.2", "send EnterLevel/_startButtonWithEnergy OnClick", "wait 0.2", "show");
				Assert.DoesNotContain("box MessageBox", shown);
				Assert.Equal("EnterLevel", UIManager.Instance.CurrentUI);
			}
		}

		[Fact]
		public void APotionThePlayerCantAffordLeavesTheLevelScreenOnTheBackKey()
		{
			using (var game = new TestGame())
			{
				OpenLevel(game, "level_1_3");
				GameObject screen = game.Find("EnterLevel");
				// The HP potion costs more coins than a new player has; the box's Cancel leaves the screen as it was.
				string shown = game.Run("send EnterLevel/_btn_lootPreview OnClick", "send EnterLevel/_btn_lootPreview OnClick", "send EnterLevel/_nodeShop/_sellButton4 OnClick", "show");
				Assert.Contains("MessageBox/Text: IDS_SC_NOT_ENOUGH", shown);
				game.Run("send UIMessageBoxManager/MessageBox/Cancel OnClick");
				// After Cancel, the top of the back key stack is again the EnterLevel screen found
				// before the box, so the back key would close it.
				Assert.Same(screen, BackKeyManager.Instance.Top()?._go);
			}
		}
	}
}
