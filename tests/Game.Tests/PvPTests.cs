using System.Collections;
using System.Linq;
using Xunit;
using zenmetor.Telbeto;
using zenmetor.Telbeto.Server;

namespace Game.Tests
{
	/// <summary>The PvP lobby, matchmaking through the Photon stand-in, the battle's HUD and its summary.</summary>
	public class PvPTests
	{
		private static string Me { get { return Gluon.Instance.playerInfo.playerId; } }

		private const string Grid = "UIPvPEnter/RewardPanel/_rewardGrid/";
		private const string Summary = "UIPvPBattleSummary/";

		// A reward row is named by its place in hex, 16 wide.
		private static string Row(int i) { return string.Format("{0,16:X}", i); }

		// An opponent as PvpOps reads one: the hero played (with a sword on), each class's level and
		// gear score, and the guild.
		private static string Opponent(string name, int heroClass, string guild)
		{
			string id = GameServer.CreatePlayer(name);
			GameServer.SetAttribute(id, "hero", "{\"class\":" + heroClass + ",\"equipment\":[{\"id\":\"item_sword_01\",\"evolution_level\":0}]}");
			GameServer.SetAttribute(id, "playerProfile", "[{\"level\":5,\"gs\":100},{\"level\":9,\"gs\":900},{\"level\":7,\"gs\":300}]");
			GameServer.SetAttribute(id, "guildName", guild);
			return id;
		}

		// The lobby as it shows, then a tap on match and the game's first frames.
		private static string Match(TestGame game)
		{
			string lobby = game.Run("open UIPvPEnter", "wait 0.3", "show");
			game.Run("send UIPvPEnter/_matchButton OnClick", "wait 0.3");
			return lobby;
		}

		private static string[] Kills(int player, int count)
		{
			return Enumerable.Repeat("send pvp_arena AddKill " + player, count).ToArray();
		}

		private static void SetRank(string playerId, int grade, int stars)
		{
			ServerPlayer player = GameServer.GetPlayer(playerId);
			player.pvpGroup = grade;
			player.pvpStars = stars;
			player.pvpMmr = 1000;
		}

		[Fact]
		public void TheLobbyShowsTheTournamentAndMyRankAndMatchesAnOpponentThroughPhoton()
		{
			using (var game = new TestGame())
			{
				game.Run("wait 0.1");
				string ann = Opponent("Ann", 1, "Knights");
				GameServer.SetLeaderboardEntry("pvp_mmr_pvp_season", ann, 3001000041, "Ann");
				string shown = game.Run("open UIPvPEnter", "wait 0.3", "show");
				Assert.Contains("UIPvPEnter/_tournamentBanner WebTexture targetWebTextureName=pvp_season_players", shown);
				Assert.Contains("UIPvPEnter/_tournamentBanner/_tournamentBannerLabel: Ends in ", shown);
				Assert.Contains("UIPvPEnter/_defaultLeaderboard/_rankList/_entryGrid/" + Row(1) + "/_nameLbl: Ann", shown);
				Assert.Contains("UIPvPEnter/_defaultLeaderboard/_rankList/_entryGrid/" + Row(1) + "/_totalLbl: x42", shown);
				Assert.Contains("UIPvPEnter/_myRankBtn/label(myRank) (blank)", shown);
				// A first-timer: the lowest grade (3, of three stars), its first star lit, no points yet.
				Assert.Contains("UIPvPEnter/_pvpGroup: 3", shown);
				Assert.Equal("pvp_grade_3", game.Find("UIPvPEnter/_portrait").GetComponent<UITexture>().mainTexture.name);
				Assert.Contains("UIPvPEnter/_starGroupList0/Star0 (sprite star_gold)", shown);
				Assert.Contains("UIPvPEnter/_starGroupList0/Star1 (sprite star_bg)", shown);
				Assert.Contains("UIPvPEnter/_currentApLabel: 0", shown);
				Assert.Contains("UIPvPEnter/_energyCostLabel: 1", shown);
				Assert.Contains("UIPvPEnter/_energyBar/_energyLabel: 5/5", shown);
				// The steps' rewards for the mage (the class played), none reached yet.
				Assert.Contains(Grid + Row(0) + "/_apLabel: 30AP:", shown);
				Assert.Contains(Grid + Row(0) + "/_valueLabel: x500", shown);
				Assert.Contains(Grid + Row(0) + "/_scIcon (blank)", shown);
				Assert.Contains(Grid + Row(0) + "/_markIcon (blank)", shown);
				Assert.Contains(Grid + Row(2) + "/_itemNameLabel: IDS_ITEM_STAFF_01", shown);
				Assert.DoesNotContain(Grid + Row(2) + "/_apLabel", shown);
				Assert.Contains(Grid + Row(3) + "/_hcIcon (blank)", shown);
				Assert.DoesNotContain("IDS_ITEM_SWORD_01", shown);

				// Match: the search's box, then Ann's peer joins the room and the game starts.
				shown = game.Run("send UIPvPEnter/_matchButton OnClick", "show");
				Assert.Contains("UIMessageBoxManager/MessageBox/Panel/Label(Text): IDS_PVP_FINDING_MATCH", shown);
				shown = game.Run("wait 0.3", "show");
				Assert.DoesNotContain("screen UIPvPEnter", shown);
				Assert.DoesNotContain("box MessageBox", shown);
				Assert.Contains("HUDPvP/_flags1/Label: 0/5", shown);
				Assert.DoesNotContain("_flags2", shown);
				Assert.Equal(4, EnergyManager.Instance.GetEnergyCounter("pvp").energy_value);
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
				Assert.Contains("UIMessageBoxManager/MessageBox/Text: IDS_PVP_NO_TOURNAMENT", shown);
				Assert.Null(PhotonNetwork.room);
				shown = game.Run("send UIMessageBoxManager/MessageBox/OK OnClick", "wait 0.1", "show");
				Assert.DoesNotContain("screen UIPvPEnter", shown);
				Assert.Contains("screen TownHome", shown);
				Assert.False(PhotonNetwork.connected);

				shown = game.Run("send TownHome/_pvpModeLockIcon OnClick", "wait 0.1", "show");
				Assert.Contains("UIMessageBoxManager/MessageBox/Text: IDS_PVP_NO_TOURNAMENT", shown);
				Assert.DoesNotContain("screen UIPvPEnter", shown);
				Assert.Equal(5, EnergyManager.Instance.GetEnergyCounter("pvp").energy_value);
			}
		}

		[Fact]
		public void TheHudCountsEachPlayersKillsAndTheSummaryShowsResultsPointsAndRewards()
		{
			using (var game = new TestGame())
			{
				game.Run("wait 0.1");
				Opponent("Ann", 1, "Knights");
				Opponent("Ben", 2, "");
				Opponent("Cal", 0, "Order");
				int sc = GameServer.GetCurrency(Me, "sc");
				Match(game);
				// Four players, each with a colour; mine glows.
				string[] colours = { "_red", "_blue", "_green", "_yellow" };
				Assert.All(colours, c => Assert.True(game.Find("HUDPvP/PlayerColors/" + c).activeSelf));
				Assert.Equal(new[] { true, false, false, false }, colours.Select(c => game.Find("HUDPvP/PlayerColors/" + c + "/Glow").activeSelf));

				string shown = game.Run(Kills(1, 2).Concat(Kills(3, 1)).Concat(new[] { "show" }).ToArray());
				Assert.Contains("HUDPvP/_flags1/Label: 2/5", shown);
				Assert.Contains("HUDPvP/_flags3/Label: 1/5", shown);
				Assert.Contains("HUDPvP/_flags1/winFlag", shown);
				Assert.DoesNotContain("_flags3/winFlag", shown);

				// My fifth kill wins; an early tap on back is ignored while the summary comes in.
				shown = game.Run(Kills(0, 5).Concat(new[] { "wait 0.3", "send UIPvPBattleSummary/Back OnClick", "show" }).ToArray());
				Assert.DoesNotContain("screen HUDPvP", shown);
				Assert.Contains(Summary + "_winInfo", shown);
				Assert.Contains(Summary + "_winnerLabel", shown);
				Assert.Contains(Summary + "_playerCard/_totalAP: 55", shown);
				Assert.Contains(Summary + "_playerCard/_winBonus: 30", shown);
				Assert.Contains(Summary + "_playerCard/_killBonus: 25", shown);
				Assert.Contains(Summary + "_playerCard/_rankLevel: (x 1.0)", shown);
				Assert.Contains(Summary + "_playerCard/_winBonus_key", shown);
				Assert.Contains(Summary + "_otherPlayerCards0/_nKills: 2 kills", shown);
				Assert.Contains(Summary + "_otherPlayerCards0/_totalAP: 20", shown);
				Assert.Contains(Summary + "_otherPlayerCards0/_matchBonus_key", shown);
				Assert.Contains(Summary + "_otherPlayerCards1/_totalAP: 10", shown);
				Assert.Contains(Summary + "_otherPlayerCards2/_playerName: Cal", shown);
				Assert.Equal("portrait_mage", game.Find(Summary + "_otherPlayerCards2/_portrait").GetComponent<UITexture>().mainTexture.name);
				// The win's rewards and the 30-point step's 500, on the server and in the account.
				Assert.Equal(sc + 700, GameServer.GetCurrency(Me, "sc"));
				Assert.Equal(sc + 700, PlayerInfoManager.Singleton.AccountProfile.SoftCurrency);
				Assert.Equal(1, GameServer.GetItemCount(Me, "item_potion_01"));

				shown = game.Run("send UIPvPBattleSummary/_otherPlayerCards2 OnClick", "show");
				Assert.Contains(Summary + "_playerInfo/_attList1: Mage", shown);
				Assert.Contains(Summary + "_playerInfo/_attList4: Guild: Order", shown);
				Assert.Contains(Summary + "_playerInfo/_attList5: IDS_ITEM_SWORD_01", shown);

				// The rank prompt: the second star of the grade comes in.
				shown = game.Run("send UIPvPBattleSummary/_playerInfo/_closeObj OnClick", "wait 2.2", "show");
				Assert.DoesNotContain("_attList", shown);
				Assert.Contains(Summary + "_animation/_3StarPattern/Star0 (sprite star_gold)", shown);
				Assert.Contains(Summary + "_animation/_3StarPattern/Anim1 (blank)", shown);
				shown = game.Run("send UIPvPBattleSummary/_animation/Close OnClick", "send UIPvPBattleSummary/Back OnClick", "wait 0.1", "show");
				Assert.DoesNotContain("screen UIPvPBattleSummary", shown);
				Assert.Contains("screen TownHome", shown);
			}
		}

		[Fact]
		public void AtTheTopGradeAWinAddsOneToTheStarCountTheLobbyShows()
		{
			using (var game = new TestGame())
			{
				game.Run("wait 0.1");
				SetRank(Me, 0, 3);
				Opponent("Ann", 1, "");
				Assert.Contains("UIPvPEnter/_starGroupList3/number: x3", Match(game));
				string prompt = game.Run(Kills(0, 5).Concat(new[] { "wait 2.5", "show" }).ToArray());
				string lobby = game.Run("send UIPvPBattleSummary/Back OnClick", "wait 0.1", "open UIPvPEnter", "wait 0.3", "show");
				Assert.Contains("UIPvPEnter/_starGroupList3/number: x4", lobby);
				Assert.Contains(Summary + "_animation/_nStarPattern/_nstars: x4", prompt);
			}
		}

		[Fact]
		public void AnEarlyBackKeyOnTheSummaryLeavesTheBackKeyWorkingAfterTheRankPrompt()
		{
			using (var game = new TestGame())
			{
				game.Run("wait 0.1");
				SetRank(Me, 2, 0);
				Opponent("Ann", 1, "");
				Match(game);
				// Ann wins: I lose my grade; the prompt shows the lost star, then the grade below full.
				string shown = game.Run(Kills(1, 5).Concat(new[] { "wait 0.3", "send UnityEngine.Input Press Escape", "wait 0.1", "show" }).ToArray());
				Assert.Contains(Summary + "_loseInfo", shown);
				shown = game.Run("wait 2.5", "show");
				System.IO.File.WriteAllText("/tmp/pvp/down.txt", shown);
				Assert.Contains(Summary + "_animation_down/_newGrade: 3", shown);
				Assert.DoesNotContain(Summary + "_animation_down/_oldGrade", shown);
				Assert.Contains(Summary + "_animation_down/_3StarPattern/Star2 (sprite star_gold)", shown);

				shown = game.Run("send UnityEngine.Input Press Escape", "wait 0.1", "show");
				Assert.DoesNotContain("screen UIPvPBattleSummary", shown);
			}
		}
	}
}
