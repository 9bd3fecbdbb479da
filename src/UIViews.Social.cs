using UnityEngine;
using System;

/// <summary>The social screens: the leaderboards, the guild screen, and the town's chat bar.</summary>
public static partial class UIViews
{
	// Each leaderboard type with the name of its board on the server; {0} is the tournament's or the
	// raid's id.
	private static readonly object[,] ScoreBoardNames =
	{
		{ LeaderboardTypes.PlayerGS, "player_gs" }, { LeaderboardTypes.GuildGS, "guild_gs" },
		{ LeaderboardTypes.PlayerVP, "player_vp" }, { LeaderboardTypes.GuildVP, "guild_vp" },
		{ LeaderboardTypes.PlayerTournament, "player_tournament_{0}" }, { LeaderboardTypes.GuildTournament, "guild_tournament_{0}" },
		{ LeaderboardTypes.HallOfFamePlayer, "hall_of_fame_player" }, { LeaderboardTypes.HallOfFameGuild, "hall_of_fame_guild" },
		{ LeaderboardTypes.PvpPlayerAp, "pvp_player_ap" }, { LeaderboardTypes.PvpGuildAp, "pvp_guild_ap" },
		{ LeaderboardTypes.PvpPlayerTournamentAp, "pvp_player_tournament_ap_{0}" },
		{ LeaderboardTypes.PvpPlayerTournamentMmr, "pvp_mmr_{0}" },
		{ LeaderboardTypes.PvpGuildTournamentAp, "pvp_guild_tournament_ap_{0}" },
		{ LeaderboardTypes.PvpHallOfFamePlayer, "pvp_hall_of_fame_player" }, { LeaderboardTypes.PvpHallOfFameGuild, "pvp_hall_of_fame_guild" },
		{ LeaderboardTypes.PlayerRankInSurvivalMode, "survival_mode" },
		{ LeaderboardTypes.RaidBoss, "{0}" },
	};

	// The leaderboards: the four tabs, the row of list buttons under them, the my-rank button, and the
	// all-time and tournament lists (the tournament one, with its banner, hidden at the start).
	private static void BuildScoreBoard(GameObject ui)
	{
		var board = ui.AddComponent<UILeaderBoard>();
		GameObject tabs = Child(ui, "TabGroup");
		string[,] tabButtons =
		{
			{ "GSTabButton", "OnGSTab" }, { "TournamentTabButton", "OnTournamentTab" },
			{ "ArenaTabButton", "OnArenaTab" }, { "FameTabButton", "OnFameTab" },
		};
		for (int i = 0; i < tabButtons.GetLength(0); i++)
		{
			ScoreBoardCheckbox(Child(tabs, tabButtons[i, 0]), ui, tabButtons[i, 1], tabs.transform);
		}

		board._tabButtonRoot = Child(ui, "_tabButtonRoot").AddComponent<UITilePosition>();
		GameObject tile = board._tabButtonRoot.gameObject;
		board._topPlayerButton = Child(tile, "_topPlayerButton");
		ScoreBoardCheckbox(board._topPlayerButton, ui, "OnTopPlayersTap", tile.transform);
		board._topGuildButton = Child(tile, "_topGuildButton");
		ScoreBoardCheckbox(board._topGuildButton, ui, "OnTopGuildsTap", tile.transform);
		board._allTimeButton = Child(tile, "_allTimeButton");
		Button(board._allTimeButton, ui, "OnAllTime");
		board._tournamentButton = Child(tile, "_tournamentButton");
		Button(board._tournamentButton, ui, "OnTournament");
		foreach (string label in new[] { "tLabel", "ltLabel", "sLabel", "lsLabel" })
		{
			Child(board._tournamentButton, label);
		}
		board._tournamentFameButton = Child(tile, "_tournamentFameButton");
		Button(board._tournamentFameButton, ui, "OnTournamentFame");
		board._arenaFameButton = Child(tile, "_arenaFameButton");
		Button(board._arenaFameButton, ui, "OnArenaFame");

		board._myRankBtn = Child(ui, "_myRankBtn", typeof(UIImageButton)).GetComponent<UIImageButton>();
		Button(board._myRankBtn.gameObject, ui, "OnShowMyRank");
		foreach (string label in new[] { "label(backToTop)", "label(myRank)", "label(myGuild)" })
		{
			Child(board._myRankBtn.gameObject, label);
		}

		// A row and a title for each type, the same for both lists.
		GameObject row = ItemPrefab<UILeaderBoardItem>("LeaderBoardItem").gameObject;
		GameObject raidRow = ItemPrefab<UIRaidBossLeaderBoardItem>("RaidBossLeaderBoardItem").gameObject;
		var titles = new GameObject[ScoreBoardNames.GetLength(0)];
		for (int i = 0; i < titles.Length; i++)
		{
			titles[i] = Prefab("Title(" + ScoreBoardNames[i, 0] + ")");
		}
		board._defaultLeaderboard = ScoreBoardList(ui, "_defaultLeaderboard", LeaderboardTypes.PlayerGS, row, raidRow, titles);
		board._tournamentLeaderboard = ScoreBoardList(ui, "_tournamentLeaderboard", LeaderboardTypes.PlayerTournament, row, raidRow, titles);
		board._tournamentLeaderboard.gameObject.SetActive(false);

		// The banner of the tournament list: its texture, the time left, and a tap to the tournament.
		GameObject banner = Child(board._tournamentLeaderboard.gameObject, "_tournamentBanner", typeof(WebTexture), typeof(UITexture));
		board._tournamentBanner = banner.GetComponent<WebTexture>();
		board._tournamentBannerLabel = Child(banner, "_tournamentBannerLabel", typeof(UILabel)).GetComponent<UILabel>();
		board._tournamentBannerButton = Child(banner, "_tournamentBannerButton", typeof(UIButtonMessage));

		Fill(board);
		Button(Child(ui, "Back"), ui, "OnBack");
	}

	// A checkbox telling the receiver when it changes, unchecked at the start (set before the
	// receiver, so that it tells nothing yet), one of a radio row under root.
	private static UICheckbox ScoreBoardCheckbox(GameObject go, GameObject receiver, string functionName, Transform root)
	{
		UICheckbox box = go.GetComponent<UICheckbox>() ?? go.AddComponent<UICheckbox>();
		box.isChecked = false;
		box.eventReceiver = receiver;
		box.functionName = functionName;
		box.radioButtonRoot = root;
		return box;
	}

	// A list of ranks in a screen: the scrolled panel (clipped to clipRange) with its bar, the grid of
	// rows in it, the title's place, and the show-more button parked hidden under the list, whose tap
	// goes to showMoreTarget (the list itself when null). The script is added once the list is in the
	// inactive screen, so that it wakes with its fields set.
	private static UILeaderboardComponent RankList(GameObject ui, GameObject parent, string name, Vector4 clipRange, GameObject showMoreTarget, LeaderboardTypes defaultType)
	{
		var list = Child(parent, name).AddComponent<UILeaderboardComponent>();
		list._rankList = Child(list.gameObject, "_rankList", typeof(UIPanel), typeof(UIDraggablePanel), typeof(SpringPanel));
		UIPanel panel = list._rankList.GetComponent<UIPanel>();
		panel.clipping = UIDrawCall.Clipping.SoftClip;
		panel.clipRange = clipRange;
		list._rankList.GetComponent<UIDraggablePanel>().scale = new Vector3(0f, 1f, 0f);
		Child(list._rankList, "ScrollBar", typeof(UIScrollBar));
		list._entryGrid = Child(list._rankList, "_entryGrid", typeof(UIGrid)).GetComponent<UIGrid>();
		list._entryGrid.cellHeight = 50f;
		list._titleAnchor = Child(list.gameObject, "_titleAnchor");
		list._showMoreBtn = Child(list.gameObject, "_showMoreBtn");
		Button(list._showMoreBtn, showMoreTarget ?? list.gameObject, "OnShowMore");
		list._showMoreBtn.SetActive(false);
		list._parentUIObj = ui;
		list._defaultType = defaultType;
		return list;
	}

	// The leaderboard screen's list of ranks, with each type's board, row and title (the raid boss
	// rows are the raid screen's own).
	private static UILeaderboardComponent ScoreBoardList(GameObject ui, string name, LeaderboardTypes defaultType, GameObject row, GameObject raidRow, GameObject[] titles)
	{
		var list = RankList(ui, ui, name, new Vector4(0f, 0f, 800f, 500f), ui, defaultType);
		list._listData = new UILeaderboardComponent.LeaderboardListData[ScoreBoardNames.GetLength(0)];
		for (int i = 0; i < list._listData.Length; i++)
		{
			var type = (LeaderboardTypes)ScoreBoardNames[i, 0];
			list._listData[i] = new UILeaderboardComponent.LeaderboardListData
			{
				_typeName = type.ToString(),
				_type = type,
				_titlesPrefab = titles[i],
				_itemPrefab = type == LeaderboardTypes.RaidBoss ? raidRow : row,
				_scoreBoardNames = (string)ScoreBoardNames[i, 1],
				_displayLineCount = 10,
			};
		}
		return list;
	}

	// The guild screen: the summary with its management buttons, the members with the popup of
	// actions on one, and the salary.
	private static void BuildGuild(GameObject ui)
	{
		var guild = ui.AddComponent<UIGuildManagementHandler>();
		guild._tabs = new[] { Child(ui, "Tabs", typeof(UITabGroup)).GetComponent<UITabGroup>() };

		var total = Child(ui, "_totalPanel").AddComponent<UIGuildTotalPanel>();
		guild._totalPanel = total;
		total._managePanel = guild;
		total._allowApplication = Child(total.gameObject, "_allowApplication", typeof(UICheckbox)).GetComponent<UICheckbox>();
		Fill(total);
		foreach (Component widget in new Component[] { total._leaveButton, total._inviteButton, total._allowApplication, total._application })
		{
			widget.transform.parent = total._manager.transform;
		}
		total._addMemberLimitBtn.transform.parent = total._manager.transform;
		total._addMemberLimitPrice.transform.parent = total._addMemberLimitBtn.transform;
		total._addMemberLimitBtnDes.transform.parent = total._addMemberLimitBtn.transform;
		GameObject panel = total.gameObject;
		Button(total._leaveButton.gameObject, panel, "OnClickLeave");
		Button(total._inviteButton.gameObject, panel, "OnClickInvite");
		Button(total._addMemberLimitBtn, panel, "OnAddMemberUpperLimit");
		Button(total._application.gameObject, panel, "OnClickApplication");
		total._allowApplication.eventReceiver = panel;
		total._allowApplication.functionName = "OnChangeCheckbox";

		var members = Child(ui, "_memberPanel").AddComponent<UIGuildMemberPanel>();
		guild._memberPanel = members;
		members._itemPrefab = ItemPrefab<UIGuildMemberItem>("GuildMemberItem");
		members._grid = Child(members.gameObject, "_grid", typeof(UIGrid)).GetComponent<UIGrid>();
		// The popup starts hidden, its tween still until the popup opens.
		GameObject popupGo = Child(members.gameObject, "_popup");
		popupGo.SetActive(false);
		var popup = popupGo.AddComponent<UIGuildMemberPopup>();
		members._popup = popup;
		popup._memberPanel = members;
		popup._tween = popupGo.AddComponent<TweenPosition>();
		popup._tween.enabled = false;
		popup._tween.eventReceiver = popupGo;
		popup._tween.callWhenFinished = "OnFinishTween";
		Fill(popup);
		Button(popup._upBtn.gameObject, popupGo, "OnClickUp");
		Button(popup._upToGuildBtn.gameObject, popupGo, "OnClickUp");
		Button(popup._downBtn.gameObject, popupGo, "OnClickDown");
		Button(popup._deleteBtn.gameObject, popupGo, "OnClickDelete");
		Button(popup._friendBtn.gameObject, popupGo, "OnClickFriend");
		Button(popup._chatBtn.gameObject, popupGo, "OnClickChat");
		Button(Child(popupGo, "Info"), popupGo, "OnClickEquip");
		Button(Child(popupGo, "Hide"), popupGo, "OnClickHide");

		var quests = Child(ui, "_questPanel").AddComponent<UIGuildQuestPanel>();
		guild._questPanel = quests;
		Fill(quests);
		Button(quests._salaryBtn.gameObject, quests.gameObject, "onClickSalary");

		Button(Child(ui, "Back"), ui, "OnClickBack");
	}

	// A guild member's info, over the guild screen.
	private static void BuildTownPlayer(GameObject ui)
	{
		Fill(ui.AddComponent<UITownPlayer>());
		Button(Child(ui, "Back"), ui, "OnClickBack");
	}

	// The town's chat bar: the channel it talks on, the messages, the typed line and its send button.
	private static void BuildTownChat(GameObject ui)
	{
		Fill(ui.AddComponent<UIChatHandler>());
		Button(Child(ui, "Send"), ui, "OnClickSend");
	}
}
