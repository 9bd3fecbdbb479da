using System;
using System.Collections.Generic;
using Xunit;
using zenmetor.Telbeto;
using zenmetor.Telbeto.Server;

namespace Game.Tests
{
	/// <summary>The leaderboards, the guild screen with its member popup, and the guild's salary.</summary>
	public class SocialTests
	{
		private static string Me { get { return Gluon.Instance.playerInfo.playerId; } }

		private const string List = "ScoreBoard/_defaultLeaderboard/_rankList/_entryGrid/";
		private const string TournamentList = "ScoreBoard/_tournamentLeaderboard/_rankList/_entryGrid/";

		// A row is named by its rank in hex, 16 wide, so that the grid sorts the rows by rank.
		private static string Row(long rank) { return string.Format("{0,16:X}", rank); }

		[Fact]
		public void EachLeaderboardListsItsRanksWithMyRankAndPaging()
		{
			using (var game = new TestGame())
			{
				game.Run("wait 0.1");
				GameServer.SetNickname(Me, "Me");
				string ann = GameServer.CreatePlayer("Ann");
				GameServer.CreateGroup("Knights", "clan", ann);
				GameServer.SetGroupMember("Knights", Me, "member");
				game.Run("send GuildManager refreshGuild null");
				for (int i = 1; i <= 11; i++)
				{
					string p = GameServer.CreatePlayer("P" + i);
					GameServer.SetLeaderboardEntry("player_gs", p, 2000 - i * 10, "P" + i);
					GameServer.SetAttribute(p, "gearscore", "{\"warrior\":" + (900 - i) + ",\"mage\":500,\"monk\":300}");
				}
				GameServer.SetLeaderboardEntry("player_gs", Me, 50, "Me");
				GameServer.SetLeaderboardEntry("guild_gs", "Dragons", 1200, "");
				GameServer.SetLeaderboardEntry("guild_gs", "Knights", 900, "");

				// Gear score: the first page, each row's rank, name, score and classes' gear scores.
				string shown = game.Run("wait 0.1", "open ScoreBoard", "wait 0.2", "show");
				Assert.Contains(List + Row(1) + "/_rankLbl: #1", shown);
				Assert.Contains(List + Row(1) + "/_nameLbl: P1", shown);
				Assert.Contains(List + Row(1) + "/_totalLbl: 1990", shown);
				Assert.Contains(List + Row(1) + "/_warriorLbl: 899", shown);
				Assert.Contains(List + Row(10) + "/_nameLbl: P10", shown);
				Assert.DoesNotContain(Row(11), shown);
				Assert.Contains("ScoreBoard/_myRankBtn/label(myRank) (blank)", shown);

				// The next page, to the last rank: no more to show.
				shown = game.Run("send \"" + List + "~Show more button at end\" OnClick", "wait 0.2", "show");
				Assert.Contains(List + Row(11) + "/_nameLbl: P11", shown);
				Assert.Contains(List + Row(12) + "/_nameLbl: Me", shown);
				Assert.DoesNotContain("Show more", shown);

				// My rank: the ranks around mine, then back to the top.
				shown = game.Run("send ScoreBoard/_myRankBtn OnClick", "wait 0.2", "show");
				Assert.Contains(List + Row(8) + "/_nameLbl: P8", shown);
				Assert.Contains(List + Row(12) + "/_rankLbl: #12", shown);
				Assert.DoesNotContain(Row(7) + "/", shown);
				Assert.Contains("ScoreBoard/_myRankBtn/label(backToTop) (blank)", shown);
				shown = game.Run("send ScoreBoard/_myRankBtn OnClick", "wait 0.2", "show");
				Assert.Contains(List + Row(1) + "/_nameLbl: P1", shown);
				Assert.Contains("ScoreBoard/_myRankBtn/label(myRank) (blank)", shown);

				// The guilds: a guild by its name, and the button to mine.
				shown = game.Run("send ScoreBoard/_tabButtonRoot/_topGuildButton OnClick", "wait 0.2", "show");
				Assert.Contains(List + Row(1) + "/_nameLbl: Dragons", shown);
				Assert.Contains(List + Row(2) + "/_nameLbl: Knights", shown);
				Assert.Contains(List + Row(2) + "/_totalLbl: 900", shown);
				Assert.Contains("ScoreBoard/_myRankBtn/label(myGuild) (blank)", shown);

				// The arena: the running season's list, its score and rank packed in one value; then all time.
				string season = TournamentManager.Instance.GetCurOrLastTournamentIds(TournamentTypes.PvP);
				GameServer.SetLeaderboardEntry("pvp_mmr_" + season, ann, 3001000041, "Ann");
				GameServer.SetLeaderboardEntry("pvp_player_ap", ann, 77, "Ann");
				shown = game.Run("send ScoreBoard/TabGroup/ArenaTabButton OnClick", "wait 0.2", "show");
				Assert.Contains(TournamentList + Row(1) + "/_nameLbl: Ann", shown);
				Assert.Contains(TournamentList + Row(1) + "/_totalLbl: 42", shown);
				Assert.Contains(TournamentList + Row(1) + "/_pvpRankLbl: 998", shown);
				Assert.Contains("[ScoreBoard/_tabButtonRoot/_allTimeButton]", shown);
				shown = game.Run("send ScoreBoard/_tabButtonRoot/_allTimeButton OnClick", "wait 0.2", "show");
				Assert.Contains(List + Row(1) + "/_totalLbl: 77", shown);
				Assert.Contains(List + Row(1) + "/_apIcons0 (blank)", shown);
				Assert.Contains("[ScoreBoard/_tabButtonRoot/_tournamentButton]", shown);

				// The hall of fame: the player's name out of the owner, and the date instead of a score.
				GameServer.SetLeaderboardEntry("hall_of_fame_player", "t1;Cal", 1700000000, "");
				shown = game.Run("send ScoreBoard/TabGroup/FameTabButton OnClick", "wait 0.2", "show");
				Assert.Contains(List + Row(1) + "/_nameLbl: Cal", shown);
				Assert.Contains(List + Row(1) + "/_totalLbl: " + TimeUtils.ConvertFromUnixTimestamp(1700000000).ToShortDateString(), shown);
				Assert.DoesNotContain("[ScoreBoard/_myRankBtn]", shown);

				// Victory points, where I have no rank: the button says it cannot find mine.
				GameServer.SetLeaderboardEntry("player_vp", ann, 30, "Ann");
				shown = game.Run("send ScoreBoard/TabGroup/TournamentTabButton OnClick", "wait 0.2", "send ScoreBoard/_myRankBtn OnClick", "wait 0.2", "show");
				Assert.Contains(List + Row(1) + "/_nameLbl: Ann", shown);
				Assert.Contains("IDS_CANNOT_FIND_MY_RANK", shown);
				shown = game.Run("send UIMessageBoxManager/MessageBox/OK OnClick", "send ScoreBoard/Back OnClick", "wait 0.1", "show");
				Assert.DoesNotContain("screen ScoreBoard", shown);
				Assert.True(UIManager.Instance.IsUIOpened("TownHome"));
			}
		}

		// Another player's device writes its copy of the inventory: the one item, worn, at its fusion level.
		private static string Wearing(string name, int heroClass, string itemId, int fusionLevel)
		{
			string id = GameServer.CreatePlayer(name);
			GameServer.SetAttribute(id, "inventory", "{\"class\":" + heroClass + ",\"items\":[{\"prop_id\":\"" + itemId + "\",\"fusion_level\":" + fusionLevel + ",\"equipped\":true}]}");
			return id;
		}

		[Fact]
		public void TheGearScoreBoardRanksMeByMyWornGearWhichAFusionRaisesAndMyGuildByItsMembers()
		{
			using (var game = new TestGame())
			{
				game.Run("wait 0.2");
				GameServer.SetNickname(Me, "Me");
				string ann = Wearing("Ann", 1, "item_sword_01", 2);
				Wearing("Ben", 2, "item_ring_02", 3);
				GameServer.CreateGroup("Knights", "clan", ann);
				GameServer.SetGroupMember("Knights", Me, "member");
				// The gift claimed, its armours show in the inventory after the worn sword, which the game
				// writes to the server's copy.
				game.ClaimGift("money", 1000, "item_armor_01", 2);
				game.Run("send TownHome/_offsetTransform/Button(Inventory) OnClick", "wait 0.3", "send Inventory/Back OnClick", "wait 0.1");

				// The warrior's sword makes 95, short of Ann's at its second fusion level.
				string shown = game.Run("send TownHome/_offsetTransform/Button(Leaderboard) OnClick", "wait 0.2", "send ScoreBoard/_myRankBtn OnClick", "wait 0.2", "show");
				Assert.Contains(List + Row(2) + "/_nameLbl: Me", shown);
				Assert.Contains(List + Row(2) + "/_warriorLbl: 95", shown);
				Assert.Contains(List + Row(3) + "/_totalLbl: 82", shown);

				// The sword takes the two armours: its next fusion level, which the board and the game show.
				game.Run("send ScoreBoard/Back OnClick", "wait 0.1", "send TownHome/_offsetTransform/Button(Inventory) OnClick", "wait 0.3", "send Inventory/_grid/Item0000 OnClick",
					"send Inventory/_fusionButton OnClick", "wait 0.3", "send Inventory/Fusion/_addButtons0 OnClick", "send Inventory/_grid/Item0001 OnClick", "send Inventory/_grid/Item0002 OnClick",
					"send Inventory/_selectOkButton OnClick", "send Inventory/Fusion/_fusionButton OnClick", "wait 5", "send Inventory/Back OnClick", "wait 0.1");
				Assert.Equal(99, PlayerInfoManager.Singleton.AccountProfile.GetCurrentGS());
				shown = game.Run("send TownHome/_offsetTransform/Button(Leaderboard) OnClick", "wait 0.2", "show");
				Assert.Contains(List + Row(2) + "/_nameLbl: Me", shown);
				Assert.Contains(List + Row(2) + "/_totalLbl: 99", shown);
				// The guild's: Ann's 106 and my 99.
				shown = game.Run("send ScoreBoard/_tabButtonRoot/_topGuildButton OnClick", "wait 0.2", "show");
				Assert.Contains(List + Row(1) + "/_nameLbl: Knights", shown);
				Assert.Contains(List + Row(1) + "/_totalLbl: 205", shown);
			}
		}

		private const string Manager = "Guild/_totalPanel/_manager/";
		private const string Popup = "Guild/_memberPanel/_popup/";

		// Ann leads the guild Knights, with me as role and Ben a member; the guild opens from the town.
		private static string[] MakeGuild(TestGame game, string role)
		{
			game.Run("wait 0.1");
			GameServer.SetNickname(Me, "Me");
			string ann = GameServer.CreatePlayer("Ann"), ben = GameServer.CreatePlayer("Ben");
			GameServer.CreateGroup("Knights", "clan", ann);
			GameServer.SetGroupMember("Knights", Me, role);
			GameServer.SetGroupMember("Knights", ben, "member");
			GameServer.SetOnline(ann, true);
			GameServer.SetGroupAttribute("Knights", "salary", 250);
			return new[] { ann, ben };
		}

		private static int MailCount(string playerId, string tag)
		{
			return GameServer.GetMail(playerId, 0, 20, false, new List<string> { tag }).Count;
		}

		[Fact]
		public void TheGuildPanelShowsTheGuildAndTakesApplicationsInvitesAndLeaving()
		{
			using (var game = new TestGame())
			{
				string ann = MakeGuild(game, "elder")[0];
				string cal = GameServer.CreatePlayer("Cal");
				GameServer.SetLeaderboardEntry("guild_gs", "Knights", 900, "");
				string shown = game.Run("send TownHome/_offsetTransform/Button(Guild) OnClick", "wait 0.2", "show");
				Assert.Contains("Guild/_totalPanel/_name: Knights", shown);
				Assert.Contains("Guild/_totalPanel/_member: Members: 3/20", shown);
				Assert.Contains("Guild/_totalPanel/_leader: Leader: Ann", shown);
				Assert.Contains("Guild/_totalPanel/_rank: GS rank: #1", shown);
				Assert.Contains("Guild/_totalPanel/_online: Online: 2", shown);
				Assert.Contains("Guild/_memberPanel/_grid/000/_nameLabel: Ann", shown);
				Assert.Contains("Guild/_memberPanel/_grid/001/_nameLabel: Me", shown);
				Assert.Contains("Guild/_memberPanel/_grid/002/_nameLabel: Ben", shown);
				Assert.Contains(Manager + "_addMemberLimitBtn/_addMemberLimitPrice: 100", shown);

				game.Run("send " + Manager + "_allowApplication OnClick", "wait 0.1");
				Assert.Equal(0, Convert.ToInt32(GameServer.GetGroup("Knights").attributes["allow_application"]));
				// Shown again, the box keeps the guild's setting, and a tap turns it back on.
				game.Run("send Guild/Back OnClick", "wait 0.1", "send TownHome/_offsetTransform/Button(Guild) OnClick", "wait 0.2");
				Assert.False(game.Find(Manager + "_allowApplication").GetComponent<UICheckbox>().isChecked);
				game.Run("send " + Manager + "_allowApplication OnClick", "wait 0.1");
				Assert.Equal(1, Convert.ToInt32(GameServer.GetGroup("Knights").attributes["allow_application"]));

				shown = game.Run("send " + Manager + "_inviteButton OnClick", "send UIMessageBoxManager/InputBox OnInput Cal",
					"send UIMessageBoxManager/InputBox/OK OnClick", "wait 0.1", "show");
				Assert.Contains("IDS_GUILD_INVITE_SEND", shown);
				Assert.Equal(1, MailCount(cal, "g_invite"));
				shown = game.Run("send UIMessageBoxManager/MessageBox/OK OnClick", "send " + Manager + "_inviteButton OnClick",
					"send UIMessageBoxManager/InputBox OnInput Nobody", "send UIMessageBoxManager/InputBox/OK OnClick", "wait 0.1", "show");
				Assert.Contains("IDS_CGS_ERROR_503", shown);

				shown = game.Run("send UIMessageBoxManager/MessageBox/OK OnClick", "send " + Manager + "_leaveButton OnClick",
					"send UIMessageBoxManager/MessageBox/Yes OnClick", "wait 0.1", "show");
				Assert.Null(GameServer.GroupOf(Me, "clan"));
				Assert.False(GuildManager.Instance.HasGuild);
				Assert.Contains("IDS_GUILD_LEAVE_SUCCESS", shown);
				Assert.DoesNotContain("screen Guild", shown);
				Assert.Equal("Knights", GameServer.GroupOf(ann, "clan"));
			}
		}

		[Fact]
		public void TheMemberPopupShowsAMemberAndActsAsTheirRolesAllow()
		{
			using (var game = new TestGame())
			{
				string[] others = MakeGuild(game, "vice_leader");
				string ann = others[0], ben = others[1];
				GameServer.SetAttribute(ben, "playerProfile", "[{\"level\":5,\"gs\":100},{\"level\":9,\"gs\":900},{\"level\":1,\"gs\":50}]");
				string shown = game.Run("send TownHome/_offsetTransform/Button(Guild) OnClick", "wait 0.2", "send Guild/_memberPanel/_grid/002 OnClick", "show");
				Assert.Contains("Guild/_memberPanel/_grid/002/_selected (blank)", shown);
				Assert.Contains("[" + Popup + "_upBtn]", shown);
				Assert.DoesNotContain("_upToGuildBtn", shown);

				// Ben's info opens on his strongest class; back returns to the guild.
				shown = game.Run("send " + Popup + "Info OnClick", "wait 0.2", "show");
				Assert.Contains("TownPlayer/_nickname: Ben", shown);
				Assert.Contains("TownPlayer/_class: Warrior", shown);
				Assert.Contains("TownPlayer/_level: 9", shown);
				shown = game.Run("send TownPlayer/Back OnClick", "wait 0.1", "show");
				Assert.DoesNotContain("screen TownPlayer", shown);
				Assert.Equal("Guild", UIManager.Instance.CurrentUI);

				shown = game.Run("send " + Popup + "_friendBtn OnClick", "wait 0.1", "show");
				Assert.Contains(Me, GameServer.GetPlayer(ben).friendRequestsFrom);
				Assert.Contains("Friend request sent to Ben.", shown);
				game.Run("send UIMessageBoxManager/MessageBox/OK OnClick");

				// A member goes up to elder, no higher than under me, and back down to member, no lower.
				shown = game.Run("send " + Popup + "_upBtn OnClick", "wait 0.1", "send " + Popup + "_upBtn OnClick", "wait 0.1", "show");
				Assert.Equal("elder", GameServer.GetGroup("Knights").members[ben]);
				Assert.Contains("Guild/_memberPanel/_grid/002/_roleLabel: IDS_GUILD_ROLE_1", shown);
				game.Run("send " + Popup + "_downBtn OnClick", "wait 0.1", "send " + Popup + "_downBtn OnClick", "wait 0.1");
				Assert.Equal("member", GameServer.GetGroup("Knights").members[ben]);

				// Nothing acts on the leader; a member is removed after a yes.
				shown = game.Run("send Guild/_memberPanel/_grid/000 OnClick", "send " + Popup + "_deleteBtn OnClick", "send " + Popup + "_downBtn OnClick", "wait 0.1", "show");
				Assert.DoesNotContain("box MessageBox", shown);
				Assert.Equal("owner", GameServer.GetGroup("Knights").members[ann]);
				shown = game.Run("send Guild/_memberPanel/_grid/002 OnClick", "send " + Popup + "_deleteBtn OnClick",
					"send UIMessageBoxManager/MessageBox/Yes OnClick", "wait 0.2", "show");
				Assert.False(GameServer.GetGroup("Knights").members.ContainsKey(ben));
				Assert.Equal(1, MailCount(ben, "g_fire"));
				Assert.DoesNotContain("_nameLabel: Ben", shown);
				Assert.DoesNotContain(Popup, shown);

				// Chat with the leader: the town's chat bar talks to her privately.
				shown = game.Run("send Guild/_memberPanel/_grid/000 OnClick", "send " + Popup + "_chatBtn OnClick", "wait 0.1", "show");
				Assert.DoesNotContain("screen Guild", shown);
				Assert.Contains("UITownChat/_channelLabel: Ann", shown);
				Assert.Equal(ann, Zenmetor.Gameplay.ChatManager.Instance.CurrentPeerInfo.playerId);

				// A whisper to her and two from her show in order; an empty line sends nothing.
				game.Run("send UITownChat/Send OnClick", "send UITownChat OnInput \"Hi Ann\"", "send UITownChat/Send OnClick", "wait 0.1");
				GameServer.SendPrivateMessage(ann, Me, "Hello!");
				game.Run("wait 0.1");
				GameServer.SendPrivateMessage(ann, Me, "How are you?");
				shown = game.Run("wait 0.1", "show");
				Assert.Contains("UITownChat/_messagesLabel: " + Gluon.Instance.playerInfo.nickName + ": Hi Ann\nAnn: Hello!\nAnn: How are you?\n", shown);
				Assert.Contains("UITownChat/_input: \n", shown);
				// The town opens the chat bar afresh after the guild, still with her.
				shown = game.Run("send TownHome/_offsetTransform/Button(Guild) OnClick", "wait 0.2", "send Guild/Back OnClick", "wait 0.1", "show");
				Assert.Contains("UITownChat/_channelLabel: Ann", shown);
			}
		}

		[Fact]
		public void TheGuildQuestPanelShowsTheSalary()
		{
			using (var game = new TestGame())
			{
				MakeGuild(game, "member");
				string shown = game.Run("send TownHome/_offsetTransform/Button(Guild) OnClick", "wait 0.2", "show");
				Assert.Contains("Guild/_questPanel/_salary: salary: 250", shown);
				Assert.Contains("[Guild/_questPanel/_salaryBtn]", shown);

				GameServer.SetGroupAttribute("Knights", "salary", 400);
				shown = game.Run("send Guild/Back OnClick", "wait 0.1", "send TownHome/_offsetTransform/Button(Guild) OnClick", "wait 0.2", "show");
				Assert.Contains("Guild/_questPanel/_salary: salary: 400", shown);

				// Out of the guild, the screen says so and goes back to the town.
				GameServer.RemoveGroupMember("Knights", Me);
				shown = game.Run("send Guild/Back OnClick", "wait 0.1", "send TownHome/_offsetTransform/Button(Guild) OnClick", "wait 0.2", "show");
				Assert.Contains("IDS_GUILD_NOT_IN_GUILD", shown);
				Assert.DoesNotContain("screen Guild", shown);
				Assert.True(UIManager.Instance.IsUIOpened("TownHome"));
			}
		}
	}
}
