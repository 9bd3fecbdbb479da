/*
 * Builds the raid boss main screen, the boss select screen, the raid battle summary and the soul
 * store by adding each screen's script to the given object, making named children, and wiring taps
 * to message names on a target object. The main and select screens each get the shared top bar
 * from RaidBossCommonPrefab and a dragged list from DraggedList. After Fill(...) runs, the
 * builders read widgets from the script's fields and move them under grouping nodes, so Fill must
 * come first. Hiding or showing a node then takes all the widgets moved under it.
 */
using UnityEngine;

// The view registry's raid boss and soul store screens.
public static partial class UIViews
{
	// The bar the raid boss screens share: back, buy HC and SC, and the event's progress.
	private static GameObject RaidBossCommonPrefab()
	{
		var common = ItemPrefab<UIRaidBossCommon>("RaidBossCommon");
		// The back button is wired through Buttons, while the two buy buttons send their messages
		// to the bar itself.
		Buttons(common.btn_back.gameObject);
		Button(common.btn_buyHC.gameObject, common.gameObject, "OnBtnClickedBuyHC");
		Button(common.btn_buySC.gameObject, common.gameObject, "OnBtnClickedBuySC");
		// Moving the three progress figures under node_eventProgressFigures lets that one node
		// show or hide them together.
		foreach (Component figure in new Component[] { common.lbl_eventProgress, common.lbl_eventProgressPerc, common.slider_eventProgress })
		{
			figure.transform.parent = common.node_eventProgressFigures.transform;
		}
		return common.gameObject;
	}

	// A dragged list: its panel, grid and scroll bar.
	private static GameObject DraggedList(GameObject ui, string name)
	{
		// Callers find the children by the names "Grid" and "ScrollBar" with transform.Find, so
		// renaming them here breaks those lookups.
		GameObject list = Child(ui, name, typeof(UIPanel), typeof(UIDraggablePanel));
		Child(list, "Grid", typeof(UIGrid));
		Child(list, "ScrollBar", typeof(UIScrollBar));
		return list;
	}

	private static void BuildRaidBossMain(GameObject ui)
	{
		var main = ui.AddComponent<UIRaidBossMain>();
		main.commonUIPrefab = RaidBossCommonPrefab();
		var row = ItemPrefab<UIRaidBossLeaderBoardItem>("RaidBossPlayerItem");
		// Hidden on the template, so each row made from it starts without the blue background.
		row.node_blueBG.SetActive(false);
		main.playerItemPrefab = row.gameObject;
		GameObject list = DraggedList(ui, "List");
		main.panel = list.GetComponent<UIPanel>();
		main.draggablePanel = list.GetComponent<UIDraggablePanel>();
		main.grid = list.transform.Find("Grid").GetComponent<UIGrid>();
		main.scrollBar_Items = list.transform.Find("ScrollBar").GetComponent<UIScrollBar>();
		GameObject board = Child(ui, "lb_raidboss");
		var lb = board.AddComponent<UILeaderboardComponent>();
		// Unlike RankList, no clipping is set here, and SpringPanel is added after the list is
		// made.
		lb._rankList = DraggedList(board, "RankList");
		lb._rankList.AddComponent<SpringPanel>();
		lb._entryGrid = lb._rankList.transform.Find("Grid").GetComponent<UIGrid>();
		lb._titleAnchor = Child(board, "Titles");
		lb._showMoreBtn = Child(board, "ShowMore");
		// Hidden at the start; its tap goes to the board object, not to the main screen.
		lb._showMoreBtn.SetActive(false);
		Button(lb._showMoreBtn, board, "OnShowMore");
		lb._defaultType = LeaderboardTypes.RaidBoss;
		var rows = new UILeaderboardComponent.LeaderboardListData();
		rows._typeName = "RaidBoss";
		rows._type = LeaderboardTypes.RaidBoss;
		// The leaderboard rows use the same template as the main screen's player list.
		rows._itemPrefab = main.playerItemPrefab;
		// The board's name comes from the event.
		rows._scoreBoardNames = "{0}";
		rows._displayLineCount = 10;
		lb._listData = new[] { rows };
		main.lb_raidboss = lb;
		Fill(main);
		Button(main.btn_rules.gameObject, ui, "OnBtnClickedRules");
		Button(main.btn_store.gameObject, ui, "OnBtnClickedStore");
		Button(main.btn_enter.gameObject, ui, "OnBtnClickedEnter");
		// The checkbox and tip label go under panel_rules, so they show and hide with the rules
		// panel.
		main.checkBoxRemind.transform.parent = main.panel_rules.transform;
		main._ruleTipLabel.transform.parent = main.panel_rules.transform;
		Button(Child(main.panel_rules.gameObject, "OK"), ui, "OnBtnClickedRulesOK");
	}

	private static void BuildSelectBoss(GameObject ui)
	{
		var select = ui.AddComponent<UISelectBoss>();
		select.commonUIPrefab = RaidBossCommonPrefab();
		var boss = ItemPrefab<UISelectBossItem>("BossItem");
		// A tap on a boss item is sent to the item itself, not to the screen.
		Button(boss.gameObject, boss.gameObject, "OnItemSelected");
		select.bossItemPrefab = boss.gameObject;
		GameObject list = DraggedList(ui, "List");
		select.panel = list.GetComponent<UIPanel>();
		select.draggablePanel = list.GetComponent<UIDraggablePanel>();
		select.grid = list.transform.Find("Grid").GetComponent<UIGrid>();
		select.scrollBar_Items = list.transform.Find("ScrollBar").GetComponent<UIScrollBar>();
		Fill(select);
		select.lbl_fightCDLeft.transform.parent = select.node_fightCD.transform;
		select.lbl_fightCDLeft2.transform.parent = select.node_fightCD2.transform;
		// The HC cost label joins the fight-now box, which also gets the FightNow and Cancel
		// buttons.
		select.lbl_fightCDHCCost.transform.parent = select.node_fightNowMsgBox.transform;
		Button(Child(select.node_fightNowMsgBox, "FightNow"), ui, "OnBtnClickedFightNow");
		Button(Child(select.node_fightNowMsgBox, "Cancel"), ui, "OnBtnClickedCancelFightNow");
		select.lbl_buffHCCost2.transform.parent = select.node_buyBuffSuccess.transform;
		Button(Child(select.node_buyBuffSuccess, "OK"), ui, "OnBtnBuyBuffSuccessOK");
		// Hidden only after its cost label and OK button are in place.
		select.node_buyBuffSuccess.SetActive(false);
		// The checkbox reports changes with OnCheckBoxClickedUseBuff, while the separate UseBuff
		// button sends OnBtnClickedUseBuff.
		select.cb_useBuff.eventReceiver = ui;
		select.cb_useBuff.functionName = "OnCheckBoxClickedUseBuff";
		Button(Child(ui, "UseBuff"), ui, "OnBtnClickedUseBuff");
	}

	private static void BuildRaidBossBattleSummary(GameObject ui)
	{
		var summary = ui.AddComponent<UIRaidBossBattleSummary>();
		Fill(summary);
		// The win node gets the reward count, texture and effects, and the lose node gets the lose
		// label. Toggling the two nodes picks which outcome shows, while node_common stays for
		// both.
		summary.lbl_rewardCount.transform.parent = summary.node_win.transform;
		summary.txtr_win.transform.parent = summary.node_win.transform;
		summary.node_fx.transform.parent = summary.node_win.transform;
		summary.lbl_loseInfo.transform.parent = summary.node_lose.transform;
		summary.lbl_continue.transform.parent = summary.node_common.transform;
		Button(Child(summary.node_common, "Continue"), ui, "OnBtnClickedContinue");
	}

	// The soul store: six slots on two rows, refresh, and the item detail.
	private static void BuildSoulStore(GameObject ui)
	{
		var store = ui.AddComponent<UISoulStore>();
		var item = ItemPrefab<UISoulStoreItem>("SoulStoreItem");
		// Each store item's buy button sends OnClickBuy to its own item.
		Button(item._buyBtn.gameObject, item.gameObject, "OnClickBuy");
		store._uiSoulStoreItem = item.gameObject;
		GameObject list = Child(ui, "List", typeof(UIPanel), typeof(UIDraggablePanel));
		store._panel = list.GetComponent<UIPanel>();
		store._uiDraggablePanel = list.GetComponent<UIDraggablePanel>();
		// Two grids, Row1 and Row2, sit in one dragged panel and scroll together.
		store._uiGrids = new[] { Child(list, "Row1", typeof(UIGrid)).GetComponent<UIGrid>(), Child(list, "Row2", typeof(UIGrid)).GetComponent<UIGrid>() };
		store._scrollBar = Child(list, "ScrollBar", typeof(UIScrollBar)).GetComponent<UIScrollBar>();
		store._backButton = Child(ui, "Back", typeof(UIButtonMessage));
		store._resetButton = Child(ui, "Refresh", typeof(UIButtonMessage));
		Fill(store);
		// The detail panel goes under _itemDetailObj and is built by ItemDetail before that object
		// is hidden.
		store._itemDetailPanel.transform.parent = store._itemDetailObj.transform;
		ItemDetail(store._itemDetailPanel);
		store._itemDetailObj.SetActive(false);
		Button(Child(ui, "BuyHC"), ui, "OnBtnClickedBuyHC");
	}
}
