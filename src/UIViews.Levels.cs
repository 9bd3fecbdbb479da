using UnityEngine;
using Zenmetor.AssetBundles;

/// <summary>The levels' screens: the world map, entering a level, its loot, the battle's summary and rewards, and the survival mode.</summary>
public static partial class UIViews
{
	private const string EnergyCounterPath = "Assets/UI/prefab/EnergyCounter.prefab";
	private const string SurvivalMapPath = "Assets/UI/prefab/SurvivalMap.prefab";

	// The energy counter the screens load by path: the points, the time to the next one, and the
	// button that buys more (its screen sets the target; the survival mode keeps its function).
	private static void AddEnergyCounterPrefab()
	{
		GameObject counter = Prefab("EnergyCounter");
		Child(counter, "Count", typeof(UILabel));
		Child(counter, "Timer", typeof(UILabel));
		GameObject add = Child(counter, "AddEnergy", typeof(UIImageButton));
		Button(add, null, "OnBuyEnergy");
		AssetBundles.AddPrefab(EnergyCounterPath, counter);
	}

	// Blank textures named prefix0, prefix1, ...
	private static Texture[] LevelTextures(string prefix, int count)
	{
		var textures = new Texture[count];
		for (int i = 0; i < count; i++)
		{
			textures[i] = new Texture { name = prefix + i };
		}
		return textures;
	}

	// A loot cell: a press held on it opens the item's detail, a release closes it.
	private static GameObject LevelLootItemPrefab()
	{
		return ItemPrefab<UILevelLootItem>("LevelLootItem").gameObject;
	}

	// The world map: a cell for each level (a tap enters it), with its name, its state and a loot button.
	private static void BuildWorldMapHome(GameObject ui)
	{
		var map = ui.AddComponent<WorldMapHome>();
		map._levelPrefab = Prefab("Level");
		Button(map._levelPrefab, ui, "OnLevelClick");
		Child(map._levelPrefab, "Name", typeof(UILabel));
		Child(map._levelPrefab, "State", typeof(UILabel));
		Button(Child(map._levelPrefab, "Loot"), ui, "OnLootClick");
		map._grid = Child(ui, "Levels", typeof(UIGrid)).GetComponent<UIGrid>();
		Button(Child(ui, "Back"), ui, "OnBack");
	}

	// The level's screen: its name and pictures, a shield for each difficulty (a tap selects it, a
	// second tap starts), the loot it may drop in a dragged grid (a held cell shows its detail) or the
	// potion shop in its place, the energy it costs with the counter, and the start and back buttons.
	private static void BuildEnterLevel(GameObject ui)
	{
		var enter = ui.AddComponent<UIEnterLevel>();
		enter.lootItemPrefab = LevelLootItemPrefab();
		enter._resultTextures = LevelTextures("level_rank_", 3);
		AddEnergyCounterPrefab();
		enter._counterPath = EnergyCounterPath;

		enter._nodeShop = Child(ui, "_nodeShop");
		string[] sells = { "_sellButton1", "_sellButton2", "_sellButton3", "_sellButton4" };
		var sellButtons = new GameObject[sells.Length];
		for (int i = 0; i < sells.Length; i++)
		{
			GameObject sell = Child(enter._nodeShop, sells[i], typeof(UIButtonMessage));
			Child(sell, "PriceCount", typeof(UILabel));
			Child(sell, "ownCount", typeof(UILabel));
			Child(sell, "Texture", typeof(UITexture));
			Fill(Child(sell, "BuyEffect", typeof(BuyEffect)).GetComponent<BuyEffect>());
			sellButtons[i] = sell;
		}
		enter._sellButton1 = sellButtons[0];
		enter._sellButton2 = sellButtons[1];
		enter._sellButton3 = sellButtons[2];
		enter._sellButton4 = sellButtons[3];

		enter._nodeLoot = Child(ui, "_nodeLoot");
		GameObject list = Child(enter._nodeLoot, "LootList", typeof(UIPanel), typeof(UIDraggablePanel));
		enter.grid = Child(list, "grid", typeof(UIGrid)).GetComponent<UIGrid>();
		enter._btn_lootPreview = Child(ui, "_btn_lootPreview");
		Button(enter._btn_lootPreview, ui, "OnSwitchLootShop");

		enter._nodeDetail = Child(ui, "_nodeDetail");
		enter._nodeDetailInfo = Child(enter._nodeDetail, "_nodeDetailInfo");
		enter.detailUICtrl = Child(enter._nodeDetailInfo, "detailUICtrl", typeof(UIInventoryDetail)).GetComponent<UIInventoryDetail>();
		Fill(enter.detailUICtrl);
		ItemDetail(enter.detailUICtrl);

		enter._backButton = Child(ui, "_backButton", typeof(UIButtonMessage));
		enter._startButton = Child(ui, "_startButton", typeof(UIButtonMessage));
		enter._startButtonWithEnergy = Child(ui, "_startButtonWithEnergy", typeof(UIImageButton));
		Button(enter._startButtonWithEnergy, ui, "OnStart");

		enter.shields = new GameObject[3];
		for (int i = 0; i < enter.shields.Length; i++)
		{
			GameObject shield = Child(ui, "shields" + i);
			Child(shield, "Score", typeof(UITexture));
			Child(shield, "Lock");
			Child(shield, "Warp1");
			Button(shield, ui, "OnShieldClick" + i);
			enter.shields[i] = shield;
		}
		enter.lockHint = Child(ui, "lockHint", typeof(TweenAlpha));
		Child(enter.lockHint, "Text", typeof(UILabel), typeof(UILocalize)).GetComponent<UILocalize>().key = "IDS_LEVEL_LOCKED";

		enter._backgroundButton = Child(ui, "_backgroundButton", typeof(UIButtonMessage)).GetComponent<UIButtonMessage>();
		// The tutorial's mask and arrow under a node of their own, which the script switches off.
		GameObject tutorial = Child(ui, "Tutorial");
		enter._tutorialColliderMask = Child(tutorial, "_tutorialColliderMask");
		enter._startArrow = Child(tutorial, "_startArrow");
		Fill(enter);
	}

	// The loot the picked level may drop at its difficulty, in a scrolled grid.
	private static void BuildLevelLootPreview(GameObject ui)
	{
		var preview = ui.AddComponent<UILevelLootPreview>();
		preview.lootItemPrefab = LevelLootItemPrefab();
		GameObject list = Child(ui, "LootList", typeof(UIPanel), typeof(UIDraggablePanel));
		preview.grid = Child(list, "grid", typeof(UIGrid)).GetComponent<UIGrid>();
		preview.scrollBar = Child(list, "scrollBar", typeof(UIScrollBar)).GetComponent<UIScrollBar>();
		Button(Child(ui, "Back"), ui, "OnBackBtnClicked");
	}

	// The summary of a won level or a tower run: the grade and times, the difficulty's shield, the vp,
	// and for a tower the checkpoint's rewards on covers that a tap or a swipe brings to the front
	// before the checkpoint unlocks; a tap goes on to the rewards.
	private static void BuildBattleSummary(GameObject ui)
	{
		var summary = ui.AddComponent<UIBattleSummary>();
		ui.AddComponent<GestureController>();
		summary._gradeTextures = LevelTextures("grade_", 3);
		summary._standardTime = new UILabel[3];
		for (int i = 0; i < summary._standardTime.Length; i++)
		{
			summary._standardTime[i] = Child(ui, "_standardTime" + i, typeof(UILabel)).GetComponent<UILabel>();
			summary._standardTime[i].text = "time";
		}
		summary.boardEndlessLevel1 = Child(ui, "boardEndlessLevel1");
		Child(summary.boardEndlessLevel1, "TreasureBox", typeof(TweenScale));
		// The new checkpoint's board: its hints, the rewards' covers and the front one's name, and the
		// checkpoint behind its lock.
		GameObject checkpoint = summary.boardEndlessLevel2 = Child(ui, "boardEndlessLevel2");
		summary._rewardRoot = Child(checkpoint, "_rewardRoot", typeof(NGUICoverFlow));
		GameObject cover = Prefab("RewardCover", typeof(UIRewardItemHandler));
		Child(cover, "Texture", typeof(UITexture));
		summary._rewardRoot.GetComponent<NGUICoverFlow>()._coverPrefab = cover;
		summary.savePointHint1 = Child(checkpoint, "savePointHint1");
		summary.savePointHint2 = Child(checkpoint, "savePointHint2");
		summary.labelItemName = Child(checkpoint, "labelItemName", typeof(UILabel)).GetComponent<UILabel>();
		summary.textureLock = Child(checkpoint, "textureLock", typeof(UITexture));
		summary.textureLock.SetActive(false);
		summary.labelCheckpoint = Child(Child(checkpoint, "Checkpoint"), "labelCheckpoint", typeof(UILabel)).GetComponent<UILabel>();
		Fill(summary);
		summary._particleEffect.SetActive(false);
		Button(Child(ui, "TapToContinue"), ui, "OnTapToContinue");
	}

	// The rewards after the summary: its continue leaves the level, whichever it was, for the town.
	private static void BuildBattleRewards(GameObject ui)
	{
		Button(Child(ui, "Continue"), LevelManager.Singleton.gameObject, "ExitLevel");
	}

	// The survival mode: the towers (a tap on an open one shows its map), then the tower's map of
	// checkpoints that scrolls without end (a tap selects one, its Enter button enters there, a
	// friends' button lists the friends who got there), the tower's ranks, the tower energy and hc.
	private static void BuildSurvivalMode(GameObject ui)
	{
		var survival = ui.AddComponent<UISurvivalMode>();
		var tower = Prefab("TowerItem", typeof(UISurvivalModeTowerItem)).GetComponent<UISurvivalModeTowerItem>();
		GameObject select = Child(tower.gameObject, "_btnMsg");
		Button(select, tower.gameObject, "OnTowerSelected");
		tower._btnMsg = select.GetComponent<UIButtonMessage>();
		tower._towerName = Child(tower.gameObject, "_towerName", typeof(UILabel), typeof(UILocalize)).GetComponent<UILocalize>();
		tower._towerName.key = "IDS_TOWER_NAME_{0}";
		tower._towerDesc = Child(tower.gameObject, "_towerDesc", typeof(UILabel), typeof(UILocalize)).GetComponent<UILocalize>();
		tower._towerDesc.key = "IDS_TOWER_DESC_{0}";
		Fill(tower);
		survival._towerTemplete = tower.gameObject;
		survival._towerPreviewTexturePathPrefix = "Assets/UI/bundle/Tower/tower_preview.png";
		survival._towerNameKey = "IDS_TOWER_NAME_{0}";
		survival._leaderboardKey = "survival_tower_{0}";
		survival._outOfBoundDistance = 300;

		survival._panels = new[] { Child(ui, "_panels0"), Child(ui, "_panels1") };
		GameObject towers = survival._panels[0], map = survival._panels[1];
		survival._draggablePanel = Child(towers, "_draggablePanel", typeof(UIPanel), typeof(UIDraggablePanel)).GetComponent<UIDraggablePanel>();
		survival._grid = Child(survival._draggablePanel.gameObject, "_grid", typeof(UIGrid)).GetComponent<UIGrid>();
		survival._mapParentNode = Child(map, "_mapParentNode");
		survival._towerName = Child(map, "_towerName", typeof(UILabel), typeof(UILocalize)).GetComponent<UILocalize>();
		AddSurvivalMapPrefab(survival);
		survival._mapObjectPath = SurvivalMapPath;

		AddEnergyCounterPrefab();
		survival._energyUIPath = EnergyCounterPath;
		survival._energyUIParents = new[] { Child(towers, "Energy").transform, Child(map, "Energy").transform };

		survival._globalLeaderboard = SurvivalLeaderboard(ui, map);
		survival._myRankButton = Child(map, "_myRankButton");
		Button(survival._myRankButton, ui, "ShowMyRank");
		survival._topButton = Child(map, "_topButton");
		Button(survival._topButton, ui, "ShowTopRank");

		survival._friendsListPanel = Child(ui, "_friendsListPanel");
		survival._friendListGrid = Child(survival._friendsListPanel, "_friendListGrid", typeof(UIGrid));
		survival._friendListItem = ItemPrefab<UIFriendWaveLeaderBoardItem>("FriendWaveItem").gameObject;
		Button(Child(survival._friendsListPanel, "Close"), ui, "CloseFriendRecord");
		survival._friendsListPanel.SetActive(false);
		Fill(survival);
		Button(Child(ui, "Back"), ui, "OnClose");
		Button(Child(ui, "BuyHC"), ui, "OnClickBuyHC");
	}

	// The tower's ranks by the farthest wave.
	private static UILeaderboardComponent SurvivalLeaderboard(GameObject ui, GameObject parent)
	{
		var board = RankList(ui, parent, "_globalLeaderboard", new Vector4(0f, 0f, 600f, 400f), null, LeaderboardTypes.PlayerRankInSurvivalMode);
		board._listData = new[]
		{
			new UILeaderboardComponent.LeaderboardListData
			{
				_typeName = LeaderboardTypes.PlayerRankInSurvivalMode.ToString(),
				_type = LeaderboardTypes.PlayerRankInSurvivalMode,
				_itemPrefab = ItemPrefab<UILeaderBoardItem>("SurvivalLeaderBoardItem").gameObject,
				_scoreBoardNames = "survival_tower_0",
				_displayLineCount = 10,
			},
		};
		return board;
	}

	// The tower's map: a clipped panel scrolled up and down, with four checkpoints stacked from the
	// ground (each 150 high); their manager is the screen's (the screen sets it on its copy too).
	private static void AddSurvivalMapPrefab(UISurvivalMode survival)
	{
		GameObject map = Prefab("SurvivalMap", typeof(UIPanel), typeof(UIDraggablePanel));
		UIPanel panel = map.GetComponent<UIPanel>();
		panel.clipping = UIDrawCall.Clipping.SoftClip;
		panel.clipRange = new Vector4(0f, 225f, 640f, 600f);
		map.GetComponent<UIDraggablePanel>().scale = new Vector3(0f, 1f, 0f);
		for (int i = 0; i < 4; i++)
		{
			GameObject go = Child(map, "Checkpoint" + i, typeof(BoxCollider));
			go.GetComponent<BoxCollider>().size = new Vector3(600f, 150f, 1f);
			var item = go.AddComponent<UISurvivalModeEndlessItem>();
			item._itemIndex = i;
			item._mainButton = go.GetComponent<BoxCollider>();
			item._mgr = survival;
			Fill(item);
			Button(go, go, "OnClickExternalButton");
			Button(Child(item._externalScale.gameObject, "Enter"), go, "OnClickEnterLevel");
			Button(item._friendListButton, go, "OnOpenFriendList");
		}
		AssetBundles.AddPrefab(SurvivalMapPath, map);
	}
}
