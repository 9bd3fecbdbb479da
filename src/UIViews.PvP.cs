using UnityEngine;

/// <summary>The PvP screens: the server pick, the lobby, the battle's summary, and the battle's HUD.</summary>
public static partial class UIViews
{
	// The lobby: the match, back, server and banner buttons (their scripts set their targets), the
	// player and guild tabs in their row, the tournament's ranks, its step rewards in a scrolled
	// panel, the player's grade with its star groups, and the PvP energy.
	private static void BuildPvPEnter(GameObject ui)
	{
		var enter = ui.AddComponent<UIPvPEnter>();
		enter._matchButton = Child(ui, "_matchButton", typeof(UIButtonMessage), typeof(UIImageButton));
		enter._matchImageButton = enter._matchButton.GetComponent<UIImageButton>();
		enter._backButton = Child(ui, "_backButton", typeof(UIButtonMessage));
		enter._selectServerButton = Child(ui, "_selectServerButton", typeof(UIButtonMessage));

		enter._tabButtonRoot = Child(ui, "_tabButtonRoot").AddComponent<UITilePosition>();
		Transform tabs = enter._tabButtonRoot.transform;
		enter._playerFameButton = Child(tabs.gameObject, "_playerFameButton");
		PvPCheckbox(enter._playerFameButton, ui, "OnPlayerTab", tabs);
		enter._guildFameButton = Child(tabs.gameObject, "_guildFameButton");
		PvPCheckbox(enter._guildFameButton, ui, "OnGuildTab", tabs);

		GameObject banner = Child(ui, "_tournamentBanner", typeof(WebTexture), typeof(UITexture));
		enter._tournamentBanner = banner.GetComponent<WebTexture>();
		enter._tournamentBannerLabel = Child(banner, "_tournamentBannerLabel", typeof(UILabel)).GetComponent<UILabel>();
		enter._tournamentBannerButton = Child(banner, "_tournamentBannerButton", typeof(UIButtonMessage));

		enter._myRankBtn = Child(ui, "_myRankBtn", typeof(UIImageButton)).GetComponent<UIImageButton>();
		Button(enter._myRankBtn.gameObject, ui, "OnShowMyRank");
		foreach (string label in new[] { "label(backToTop)", "label(myRank)", "label(myGuild)" })
		{
			Child(enter._myRankBtn.gameObject, label);
		}
		enter._defaultLeaderboard = PvPLeaderboard(ui);

		GameObject rewards = Child(ui, "RewardPanel", typeof(UIPanel), typeof(UIDraggablePanel));
		Child(rewards, "ScrollBar", typeof(UIScrollBar));
		enter._rewardGrid = Child(rewards, "_rewardGrid", typeof(UIGrid)).GetComponent<UIGrid>();
		var reward = ItemPrefab<UIPvPRewardItem>("PvPRewardItem");
		reward._reachedColor = Color.white;
		reward._nextColor = new Color(1f, 1f, 0f);
		reward._futureColor = new Color(0.5f, 0.5f, 0.5f);
		enter._pvpRewardPrefab = reward.gameObject;

		enter._pvpIconList = PvPIcons();
		// A group of 3, 4 and 5 stars, and the top grade's count of them.
		enter._starGroupList = new GameObject[4];
		for (int i = 0; i < 3; i++)
		{
			enter._starGroupList[i] = Child(ui, "_starGroupList" + i);
			for (int star = 0; star < i + 3; star++)
			{
				Child(enter._starGroupList[i], "Star" + star, typeof(UISprite));
			}
		}
		enter._starGroupList[3] = Child(ui, "_starGroupList3");
		Child(enter._starGroupList[3], "number", typeof(UILabel));
		Fill(enter);
	}

	// The Photon server pick: a button for each server listed, and back.
	private static void BuildPhotonServerSelect(GameObject ui)
	{
		ui.AddComponent<UIPhotonServerSelect>();
		for (PHOTON_SERVER_LIST server = 0; server < PHOTON_SERVER_LIST.Count; server++)
		{
			Button(Child(ui, server.ToString()), ui, "OnSelectServer");
		}
		Button(Child(ui, "Back"), ui, "OnBack");
	}

	// A tab of a radio row telling the receiver when it changes, unchecked at the start (set before
	// the receiver, so that it tells nothing yet).
	private static void PvPCheckbox(GameObject go, GameObject receiver, string functionName, Transform row)
	{
		UICheckbox box = go.AddComponent<UICheckbox>();
		box.isChecked = false;
		box.eventReceiver = receiver;
		box.functionName = functionName;
		box.radioButtonRoot = row;
	}

	// The lobby's ranks: the tournament's players by rating, its guilds by points.
	private static UILeaderboardComponent PvPLeaderboard(GameObject ui)
	{
		var list = RankList(ui, ui, "_defaultLeaderboard", new Vector4(0f, 0f, 800f, 500f), ui, LeaderboardTypes.PvpPlayerTournamentMmr);
		GameObject row = ItemPrefab<UILeaderBoardItem>("PvPLeaderBoardItem").gameObject;
		list._listData = new[]
		{
			PvPListData(LeaderboardTypes.PvpPlayerTournamentMmr, "pvp_mmr_{0}", row),
			PvPListData(LeaderboardTypes.PvpGuildTournamentAp, "pvp_guild_tournament_ap_{0}", row),
		};
		return list;
	}

	private static UILeaderboardComponent.LeaderboardListData PvPListData(LeaderboardTypes type, string board, GameObject row)
	{
		return new UILeaderboardComponent.LeaderboardListData
		{
			_typeName = type.ToString(),
			_type = type,
			_titlesPrefab = Prefab("Title(" + type + ")"),
			_itemPrefab = row,
			_scoreBoardNames = board,
			_displayLineCount = 10,
		};
	}

	// The grades' icons, from the top grade (0) down.
	private static Texture[] PvPIcons()
	{
		var icons = new Texture[4];
		for (int i = 0; i < icons.Length; i++)
		{
			icons[i] = new Texture { name = "pvp_grade_" + i };
		}
		return icons;
	}

	// The summary: the player's card and three opponents' (a tap shows that player's details), the
	// winner, the result, the rank prompts (up and down), the more-fight and back buttons and the
	// PvP energy.
	private static void BuildPvPBattleSummary(GameObject ui)
	{
		var summary = ui.AddComponent<UIPvPBattleSummary>();
		summary._sfxForWin = "pvp_win";
		summary._sfxForLose = "pvp_lose";
		summary._playerCard = PvPCard(ui, "_playerCard");
		summary._otherPlayerCards = new UISummaryPlayerCard[3];
		for (int i = 0; i < summary._otherPlayerCards.Length; i++)
		{
			summary._otherPlayerCards[i] = PvPCard(ui, "_otherPlayerCards" + i);
		}
		summary._playerInfo = Child(ui, "_playerInfo");
		summary._closeObj = Child(summary._playerInfo, "_closeObj", typeof(UIButtonMessage));
		for (int i = 0; i < summary._attList.Length; i++)
		{
			summary._attList[i] = Child(summary._playerInfo, "_attList" + i, typeof(UILabel)).GetComponent<UILabel>();
		}
		summary._animation = PvPPrompt(ui, "_animation");
		summary._animation_down = PvPPrompt(ui, "_animation_down");
		// Going down, the star lost (the old one) is the one that plays.
		summary._animation_down._animationFirst = true;
		GameObject more = Child(ui, "MoreFight", typeof(UIImageButton));
		summary._matchImageButton = more.GetComponent<UIImageButton>();
		Button(more, ui, "OnMoreFight");
		Fill(summary);
		foreach (UILabel info in new[] { summary._winInfo, summary._drawInfo, summary._loseInfo })
		{
			info.gameObject.SetActive(false);
		}
		Button(Child(ui, "Back"), ui, "OnBack");
	}

	// A player's card: the class portraits (mage, warrior, monk), its labels, and a tap on it.
	private static UISummaryPlayerCard PvPCard(GameObject ui, string name)
	{
		var card = Child(ui, name).AddComponent<UISummaryPlayerCard>();
		card._portraits = new Texture[3];
		string[] classes = { "mage", "warrior", "monk" };
		for (int i = 0; i < classes.Length; i++)
		{
			card._portraits[i] = new Texture { name = "portrait_" + classes[i] };
		}
		Fill(card);
		Button(card.gameObject, card.gameObject, "OnShowPlayer");
		return card;
	}

	// A rank prompt, hidden until it plays: touch opens when its fade ends, the old grade's icon
	// tells when its change has played, a star pattern of each size holds its stars and their
	// animations, and a tap on close hides it.
	private static UIPVPPromptAnimation PvPPrompt(GameObject ui, string name)
	{
		GameObject go = Child(ui, name);
		go.SetActive(false);
		var prompt = go.AddComponent<UIPVPPromptAnimation>();
		var fade = go.AddComponent<TweenAlpha>();
		fade.eventReceiver = go;
		fade.callWhenFinished = "SetTouchEnable";
		prompt._oldIcon = Child(go, "_oldIcon", typeof(UITexture)).GetComponent<UITexture>();
		var grade = prompt._oldIcon.gameObject.AddComponent<TweenScale>();
		grade.eventReceiver = go;
		grade.callWhenFinished = "OnGradeAnimEnds";
		prompt._3StarPattern = PvPStarPattern(go, "_3StarPattern", 3, out prompt._3StarSprites, out prompt._3StarAnim);
		prompt._4StarPattern = PvPStarPattern(go, "_4StarPattern", 4, out prompt._4StarSprites, out prompt._4StarAnim);
		prompt._5StarPattern = PvPStarPattern(go, "_5StarPattern", 5, out prompt._5StarSprites, out prompt._5StarAnim);
		prompt._nStarPattern = Child(go, "_nStarPattern");
		prompt._nStarSprites = new[] { Child(prompt._nStarPattern, "Star", typeof(UISprite)).GetComponent<UISprite>() };
		prompt._nStarAnim = Child(prompt._nStarPattern, "_nStarAnim");
		prompt._nstars = Child(prompt._nStarPattern, "_nstars", typeof(UILabel)).GetComponent<UILabel>();
		prompt._icons = PvPIcons();
		Fill(prompt);
		Button(Child(go, "Close"), go, "OnClose");
		return prompt;
	}

	private static GameObject PvPStarPattern(GameObject prompt, string name, int size, out UISprite[] sprites, out GameObject[] anims)
	{
		GameObject pattern = Child(prompt, name);
		sprites = new UISprite[size];
		anims = new GameObject[size];
		for (int i = 0; i < size; i++)
		{
			sprites[i] = Child(pattern, "Star" + i, typeof(UISprite)).GetComponent<UISprite>();
			anims[i] = Child(pattern, "Anim" + i);
		}
		return pattern;
	}

	// The battle's HUD: the time left, a flag of kills for each of four players with the leader's
	// win flag, and the players' colour markers (the script added while the HUD is inactive, so that
	// it wakes with its markers set), each with the glow of the player's own.
	private static void BuildHUDPvP(GameObject ui)
	{
		var hud = ui.AddComponent<HUDPvPProgressBar>();
		hud._flags = new GameObject[4];
		for (int i = 0; i < hud._flags.Length; i++)
		{
			hud._flags[i] = Child(ui, "_flags" + i);
			Child(hud._flags[i], "Label", typeof(UILabel));
			Child(hud._flags[i], "winFlag");
		}
		Fill(hud);
		var colors = Child(ui, "PlayerColors").AddComponent<UIPlayerColorList>();
		colors._red = PvPMarker(colors.gameObject, "_red");
		colors._blue = PvPMarker(colors.gameObject, "_blue");
		colors._green = PvPMarker(colors.gameObject, "_green");
		colors._yellow = PvPMarker(colors.gameObject, "_yellow");
	}

	private static GameObject PvPMarker(GameObject list, string name)
	{
		GameObject marker = Child(list, name, typeof(UISprite));
		Child(marker, "Glow", typeof(UISprite));
		return marker;
	}
}
