// Stand-in for the game server's keeping of the players' own rows on the leaderboards, as the ops
// that change their values run: the gear score board ("player_gs": the classes' gear scores summed,
// with the attribute "gearscore", {"mage", "warrior", "monk"}, that the game's list reads), the PvP
// points board ("pvp_player_ap": the points of every PvP tournament), and the guilds' boards of
// both ("guild_gs", "pvp_guild_ap": their members' rows summed). A class's gear score is that of the
// worn items of the server's copy of the inventory (InventoryRecord.GearScore) of that class.
using System;
using System.Collections;
using System.Collections.Generic;
using Zenmetor.Utils;
using zenmetor.Telbeto.Server;

namespace zenmetor.Telbeto.Ops
{
	internal static class Boards
	{
		public const string PlayerGs = "player_gs";
		public const string PlayerAp = "pvp_player_ap";
		public const string GuildGs = "guild_gs";
		public const string GuildAp = "pvp_guild_ap";
		public const string GearScoreAttribute = "gearscore";

		/// <summary>The player's copy of the inventory changed: its class's gear score, and the player's and guild's rows.</summary>
		public static void OnInventory(ServerPlayer player)
		{
			Hashtable record = InventoryRecord.Find(player);
			if (record == null) return;
			Hashtable scores = EW3Json.jsonDecode(GameServer.GetAttribute(player.id, GearScoreAttribute) ?? "{}") as Hashtable ?? new Hashtable();
			scores[PvpOps.ClassNames[GameFiles.ToInt(record["class"])]] = InventoryRecord.GearScore(record);
			GameServer.SetAttribute(player.id, GearScoreAttribute, EW3Json.jsonEncode(scores));
			long total = 0;
			foreach (object score in scores.Values) total += Convert.ToInt64(score);
			GameServer.SetLeaderboardEntry(PlayerGs, player.id, total, player.nickName);
			Guild(GameServer.GroupOf(player.id, GuildOps.GuildType));
		}

		/// <summary>The player's PvP points changed: its row of every tournament's points, and its guild's rows.</summary>
		public static void OnPvpPoints(ServerPlayer player)
		{
			long total = 0;
			foreach (int lp in player.pvpLp.Values) total += lp;
			GameServer.SetLeaderboardEntry(PlayerAp, player.id, total, player.nickName);
			Guild(GameServer.GroupOf(player.id, GuildOps.GuildType));
		}

		/// <summary>The guild's rows (none for no guild): its members' rows summed.</summary>
		public static void Guild(string groupName)
		{
			ServerGroup group = GameServer.GetGroup(groupName);
			if (group == null) return;
			List<string> members = new List<string>(group.members.Keys);
			GameServer.SetLeaderboardEntry(GuildGs, group.name, Sum(PlayerGs, members), string.Empty);
			GameServer.SetLeaderboardEntry(GuildAp, group.name, Sum(PlayerAp, members), string.Empty);
		}

		private static long Sum(string board, List<string> ownerIds)
		{
			long sum = 0;
			foreach (RankedLeaderboardEntry entry in GameServer.GetLeaderboardEntries(board, ownerIds)) sum += entry.value;
			return sum;
		}
	}
}
