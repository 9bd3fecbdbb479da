using System.Collections;
using System.Linq;
using Xunit;
using zenmetor.Telbeto;
using zenmetor.Telbeto.Ops;
using zenmetor.Telbeto.Server;

namespace Game.Tests
{
	/// <summary>The PvP lobby, matchmaking through the Photon stand-in, the battle's HUD and its summary.</summary>
	public class PvPTests
	{
		private static string Me { get { return Gluon.Instance.playerInfo.playerId; } }

		private const string Lobby = "UIPvPEnter/";
		private const string Grid = "UIPvPEnter/RewardPanel/_rewardGrid/";
		private const string Summary = "UIPvPBattleSummary/";

		// Rows (rewards, ranks) are named by their place in hex, 16 wide.
		private static string Row(int i) { return string.Format("{0,16:X}", i); }

		// An opponent as PvpOps reads one: the hero played (with a sword on), classes' levels and GS, guild.
		private static void Opponent(string name, int heroClass, string guild)
		{
			string id = GameServer.CreatePlayer(name);
			GameServer.SetAttribute(id, "hero", "{\"class\":" + heroClass + ",\"equipment\":[{\"id\":\"item_sword_01\",\"evolution_level\":0}]}");
			GameServer.SetAttribute(id, "playerProfile", "[{\"level\":5,\"gs\":100},{\"level\":9,\"gs\":900},{\"level\":7,\"gs\":300}]");
			GameServer.SetAttribute(id, "guildName", guild);
		}

		// My grade and stars won on the server, at the starting rating.
		private static void SetMyRank(int grade, int stars)
		{
			ServerPlayer me = GameServer.GetPlayer(Me);
			me.pvpGroup = grade; me.pvpStars = stars; me.pvpMmr = 1000;
		}

		// The lobby as it shows, then a tap on match and the game's first frames.
		private static string Match(TestGame game)
		{
			string lobby = game.Run("open UIPvPEnter", "wait 0.3", "show");
			game.Run("send UIPvPEnter/_matchButton OnClick", "wait 0.3");
			return lobby;
		}

		// The player's (by index) kills in the game, then the commands after them.
		private static string[] Kills(int player, int count, params string[] then) { return Enumerable.Repeat("send pvp_arena AddKill " + player, count).Concat(then).ToArray(); }

		// The text of the label at the path, as show prints it; null when it does not show.
		private static string Label(string shown, string path)
		{
			return shown.Split('\n').Where(l => l.StartsWith("  " + path + ": ")).Select(l => l.Substring(path.Length + 4)).FirstOrDefault();
		}

		[Fact]
		public void TheLobbyShowsTheTournamentAndMyRankAndMatchesAnOpponentThroughPhoton()
		{
			using (var game = new TestGame())
			{
				game.Run("wait 0.1");
				Opponent("Ann", 1, "Knights");
				GameServer.SetLeaderboardEntry("pvp_mmr_pvp_season", GameServer.FindPlayerByNickname("Ann"), 3001000041, "Ann");
				string shown = game.Run("open UIPvPEnter", "wait 0.3", "show");
				Assert.Contains(Lobby + "_tournamentBanner WebTexture targetWebTextureName=pvp_season_players", shown);
				Assert.StartsWith("Ends in ", Label(shown, Lobby + "_tournamentBanner/_tournamentBannerLabel"));
				Assert.Equal("x42", Label(shown, Lobby + "_defaultLeaderboard/_rankList/_entryGrid/" + Row(1) + "/_totalLbl"));
				// A first-timer: the lowest grade (3, of three stars), its first star lit.
				Assert.Equal("3", Label(shown, Lobby + "_pvpGroup"));
				Assert.Equal("pvp_grade_3", game.Find(Lobby + "_portrait").GetComponent<UITexture>().mainTexture.name);
				Assert.Contains(Lobby + "_starGroupList0/Star0 (sprite star_gold)", shown);
				Assert.Equal("5/5", Label(shown, Lobby + "_energyBar/_energyLabel"));
				// The steps' rewards for the warrior (the class played), none reached yet.
				Assert.Equal(new[] { "30AP:", "x500", "IDS_ITEM_SWORD_01" }, new[] { Row(0) + "/_apLabel", Row(0) + "/_valueLabel", Row(2) + "/_itemNameLabel" }.Select(l => Label(shown, Grid + l)));

				// Match: the search's box, then Ann's peer joins the room and the game starts.
				shown = game.Run("send UIPvPEnter/_matchButton OnClick", "show");
				Assert.Equal("IDS_PVP_FINDING_MATCH", Label(shown, "UIMessageBoxManager/MessageBox/Panel/Label(Text)"));
				shown = game.Run("wait 0.3", "show");
				Assert.Equal("0/5", Label(shown, "HUDPvP/_flags1/Label"));
				Assert.DoesNotContain("_flags2", shown);
				Assert.Equal(4, EnergyManager.Instance.GetEnergyCounter("pvp").energy_value);
			}
		}

		[Fact]
		public void TheTownsPvPButtonPicksAServerForTheLobbyWhoseListRanksThePlayersByRating()
		{
			using (var game = new TestGame())
			{
				game.Run("wait 0.2");
				GameServer.SetNickname(Me, "Me");
				GameServer.CreatePlayer("Ann");
				// With the tournament in, the lock is off; the tutorial's box first, then the server pick,
				// whose back leads to the town.
				Assert.DoesNotContain("_pvpModeLockIcon", game.Run("show"));
				Assert.Equal("IDS_PVP_TUTORIAL", Label(game.Run("send TownHome/Button(PvP) OnClick", "show"), "UIMessageBoxManager/MessageBox/Text"));
				string shown = game.Run("send UIMessageBoxManager/MessageBox/OK OnClick", "send TownHome/Button(PvP) OnClick", "show");
				Assert.Contains("[PhotonServerSelect/Asia]\n  [PhotonServerSelect/Europe]\n  [PhotonServerSelect/US]", shown);
				Assert.DoesNotContain("[PhotonServerSelect/Count]", shown);
				game.Run("send PhotonServerSelect/Back OnClick");
				Assert.True(UIManager.Instance.IsUIOpened("TownHome"));
				game.Run("send TownHome/Button(PvP) OnClick", "send PhotonServerSelect/Europe OnClick", "wait 0.3");
				Assert.True(UIManager.Instance.IsUIOpened("UIPvPEnter"));
				Assert.Equal((int)PHOTON_SERVER_LIST.Europe, MultiplayerDataManager.Instance.PhotonServerSelectIndex);
				game.Run("send UIPvPEnter/_matchButton OnClick", "wait 0.3");

				// I beat Ann; then Ben, new and matched first (the nearest rating), beats us both. The button
				// leads straight to the lobby now.
				game.Run(Kills(0, 5, "wait 2.5", "send UIPvPBattleSummary/_animation/Close OnClick", "send UIPvPBattleSummary/Back OnClick", "wait 0.1"));
				GameServer.CreatePlayer("Ben");
				game.Run("send TownHome/Button(PvP) OnClick", "wait 0.3", "send UIPvPEnter/_matchButton OnClick", "wait 0.3");
				shown = game.Run(Kills(1, 5, "wait 2.5", "send UIPvPBattleSummary/Back OnClick", "wait 0.1", "send TownHome/Button(PvP) OnClick", "wait 0.3", "show"));
				string list = Lobby + "_defaultLeaderboard/_rankList/_entryGrid/";
				Assert.Equal(new[] { "Ben", "x1020", "Me", "x1000", "Ann", "x960" }, new[] { 1, 2, 3 }.SelectMany(r => new[] { Label(shown, list + Row(r) + "/_nameLbl"), Label(shown, list + Row(r) + "/_totalLbl") }));
				Assert.Equal("3", Label(shown, list + Row(1) + "/_pvpRankLbl"));
			}
		}

		[Fact]
		public void AfterAGameThePointsBoardListsThePlayersAndTheirGuilds()
		{
			using (var game = new TestGame())
			{
				game.Run("wait 0.2");
				GameServer.SetNickname(Me, "Me");
				string ann = GameServer.CreatePlayer("Ann");
				GameServer.CreateGroup("Knights", "clan", ann);
				GameServer.SetGroupMember("Knights", Me, "member");
				Match(game);
				game.Run(Kills(0, 5, "wait 2.5", "send UIPvPBattleSummary/_animation/Close OnClick", "send UIPvPBattleSummary/Back OnClick", "wait 0.1"));
				// All time: my 55 points of the win, Ann's 10 of the loss; the guild has both.
				string list = "ScoreBoard/_defaultLeaderboard/_rankList/_entryGrid/";
				string shown = game.Run("send TownHome/_offsetTransform/Button(Leaderboard) OnClick", "wait 0.2", "send ScoreBoard/TabGroup/ArenaTabButton OnClick", "wait 0.2",
					"send ScoreBoard/_tabButtonRoot/_allTimeButton OnClick", "wait 0.2", "show");
				Assert.Equal(new[] { "Me", "55", "Ann", "10" }, new[] { 1, 2 }.SelectMany(r => new[] { Label(shown, list + Row(r) + "/_nameLbl"), Label(shown, list + Row(r) + "/_totalLbl") }));
				shown = game.Run("send ScoreBoard/_tabButtonRoot/_topGuildButton OnClick", "wait 0.2", "show");
				Assert.Equal(new[] { "Knights", "65" }, new[] { Label(shown, list + Row(1) + "/_nameLbl"), Label(shown, list + Row(1) + "/_totalLbl") });
			}
		}

		[Fact]
		public void WhenTheTournamentEndsTheLobbyAndTheTownSayThereIsNone()
		{
			using (var game = new TestGame())
			{
				game.Run("wait 0.1", "open UIPvPEnter", "wait 0.3");
				// The server now reports no tournament running.
				GameServer.RegisterOp("tournament", "info", r => new Hashtable { { "op_type", r.opType }, { "tournaments", new ArrayList() } });
				string shown = game.Run("send TournamentManager RequestTournaments", "wait 0.1", "send UIPvPEnter/_matchButton OnClick", "show");
				Assert.Equal("IDS_PVP_NO_TOURNAMENT", Label(shown, "UIMessageBoxManager/MessageBox/Text"));
				shown = game.Run("send UIMessageBoxManager/MessageBox/OK OnClick", "wait 0.1", "show");
				Assert.DoesNotContain("screen UIPvPEnter", shown);
				Assert.Contains("screen TownHome", shown);

				shown = game.Run("send TownHome/Button(PvP)/_pvpModeLockIcon OnClick", "wait 0.1", "show");
				Assert.Equal("IDS_PVP_NO_TOURNAMENT", Label(shown, "UIMessageBoxManager/MessageBox/Text"));
			}
		}

		[Fact]
		public void WhenTheServerRefusesTheLobbysDataOrItsCheckTheMatchButtonComesBack()
		{
			using (var game = new TestGame())
			{
				game.Run("wait 0.1");
				// The server's season is over before the game knows it.
				GameServer.RegisterOp("pvp", "get_pvp_data", r => { throw new CgsError(PvpOps.ERROR_NO_TOURNAMENT); });
				Assert.Equal("IDS_CGS_ERROR_401", Label(game.Run("open UIPvPEnter", "wait 0.3", "show"), "UIMessageBoxManager/MessageBox/Text"));
				game.Run("send UIMessageBoxManager/MessageBox/OK OnClick", "wait 0.1");
				Assert.True(game.Find(Lobby + "_matchButton").GetComponent<UIImageButton>().isEnabled);

				// The check of level and gear breaks down on the server: the search's box goes with it.
				GameServer.RegisterOp("player", "base_info", r => { throw new CgsError(GameServer.ERROR_OP_FAILED); });
				string shown = game.Run("send UIPvPEnter/_matchButton OnClick", "wait 0.1", "show");
				Assert.Equal("IDS_CGS_ERROR_3", Label(shown, "UIMessageBoxManager/MessageBox/Text"));
				Assert.DoesNotContain("IDS_PVP_FINDING_MATCH", shown);
				game.Run("send UIMessageBoxManager/MessageBox/OK OnClick", "wait 0.1");
				Assert.True(game.Find(Lobby + "_matchButton").GetComponent<UIImageButton>().isEnabled);
			}
		}

		[Fact]
		public void TheHudCountsEachPlayersKillsAndTheSummaryShowsResultsPointsAndRewards()
		{
			using (var game = new TestGame())
			{
				game.Run("wait 0.1");
				Opponent("Ann", 1, "Knights"); Opponent("Ben", 2, ""); Opponent("Cal", 0, "Order");
				int sc = GameServer.GetCurrency(Me, "sc");
				Match(game);
				// Four players, each with a colour; mine glows.
				string[] colours = { "_red", "_blue", "_green", "_yellow" };
				Assert.All(colours, c => Assert.True(game.Find("HUDPvP/PlayerColors/" + c).activeSelf));
				Assert.Equal(new[] { true, false, false, false }, colours.Select(c => game.Find("HUDPvP/PlayerColors/" + c + "/Glow").activeSelf));
				string shown = game.Run(Kills(1, 2).Concat(Kills(3, 1, "show")).ToArray());
				Assert.Equal(new[] { "0/5", "2/5", "0/5", "1/5" }, Enumerable.Range(0, 4).Select(i => Label(shown, "HUDPvP/_flags" + i + "/Label")));
				Assert.Equal(new[] { 1 }, Enumerable.Range(0, 4).Where(i => game.Find("HUDPvP/_flags" + i + "/winFlag").activeSelf));

				// My fifth kill wins; an early tap on back is ignored while the summary comes in.
				shown = game.Run(Kills(0, 5, "wait 0.3", "send UIPvPBattleSummary/Back OnClick", "show"));
				Assert.All(new[] { "_winInfo", "_winnerLabel", "_playerCard/_winBonus_key", "_otherPlayerCards0/_matchBonus_key" }, l => Assert.Contains(Summary + l, shown));
				Assert.Equal(new[] { "55", "30", "25", "(x 1.0)" }, new[] { "_totalAP", "_winBonus", "_killBonus", "_rankLevel" }.Select(l => Label(shown, Summary + "_playerCard/" + l)));
				Assert.Equal(new[] { "2 kills", "20" }, new[] { "_nKills", "_totalAP" }.Select(l => Label(shown, Summary + "_otherPlayerCards0/" + l)));
				Assert.Equal("portrait_mage", game.Find(Summary + "_otherPlayerCards2/_portrait").GetComponent<UITexture>().mainTexture.name);
				// The win's rewards and the 30-point step's 500, on the server and in the account.
				Assert.Equal(new[] { sc + 700, sc + 700 }, new[] { GameServer.GetCurrency(Me, "sc"), PlayerInfoManager.Singleton.AccountProfile.SoftCurrency });
				Assert.Equal(1, GameServer.GetItemCount(Me, "item_potion_01"));

				shown = game.Run("send UIPvPBattleSummary/_otherPlayerCards2 OnClick", "show");
				Assert.Equal("Guild: Order", Label(shown, Summary + "_playerInfo/_attList4"));
				Assert.Equal("IDS_ITEM_SWORD_01", Label(shown, Summary + "_playerInfo/_attList5"));
				// My own card: the server's score of my sword.
				shown = game.Run("send UIPvPBattleSummary/_playerInfo/_closeObj OnClick", "send UIPvPBattleSummary/_playerCard OnClick", "show");
				Assert.Equal("GS 95", Label(shown, Summary + "_playerInfo/_attList3"));
				// The rank prompt: the second star of the grade comes in.
				shown = game.Run("send UIPvPBattleSummary/_playerInfo/_closeObj OnClick", "wait 2.2", "show");
				Assert.Contains(Summary + "_animation/_3StarPattern/Star0 (sprite star_gold)\n  " + Summary + "_animation/_3StarPattern/Star1 (sprite star_bg)\n  " + Summary + "_animation/_3StarPattern/Anim1 (blank)", shown);
				shown = game.Run("send UIPvPBattleSummary/_animation/Close OnClick", "send UIPvPBattleSummary/Back OnClick", "wait 0.1", "show");
				Assert.DoesNotContain("screen UIPvPBattleSummary", shown);
				Assert.Contains("screen TownHome", shown);
			}
		}
	}
}
