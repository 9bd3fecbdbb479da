// Stand-in for the game's custom game server ops of messageType "guild": the answer to a guild
// invite (a "g_invite" mail, sent by GameServer.SendGuildInvite); accepting joins the group. And the
// guild screen's ops: the player's guild with its members and ranks, invite, leave, buying member
// places with hc, promoting and demoting members, removing a member (settings from
// stubs/Telbeto/Data/guild.json). A member's role is kept by name; the ops give it as its rank, the
// index in Roles.
using System;
using System.Collections;
using System.Collections.Generic;
using Zenmetor.Utils;
using zenmetor.Telbeto.Server;

namespace zenmetor.Telbeto.Ops
{
	public class GuildOps : CgsOps
	{
		public const int ERROR_IN_A_GUILD = 501;
		public const int ERROR_NO_GUILD = 502;
		public const int ERROR_NO_PLAYER = 503;
		public const int ERROR_NO_RIGHT = 504;
		public const int ERROR_NOT_MEMBER = 505;
		public const int ERROR_OWNER_CANNOT_LEAVE = 506;
		public const int ERROR_GUILD_FULL = 507;
		public const int ERROR_NOT_ENOUGH_HC = 508;
		public const int ERROR_MEMBER_LIMIT = 516;

		public const string GuildType = "clan";

		/// <summary>The roles from lowest to highest; a role's rank is its index (the client's GuildManager.RANKS).</summary>
		public static readonly string[] Roles = { "member", "elder", "vice_leader", "owner" };
		private const int Elder = 1;
		private const int ViceLeader = 2;
		private const int Owner = 3;

		private const string DataFile = "guild.json";
		// The player attribute with the guild's name, and the one with each class's level and gear score.
		private const string GuildNameAttribute = "guildName";
		private const string ProfileAttribute = "playerProfile";

		public override void Register()
		{
			GameServer.RegisterOp("guild", "response_guild_invite", RespondToInvite);
			GameServer.RegisterOp("guild", "get_guild_info", GetInfo);
			GameServer.RegisterOp("guild", "guild_invite", Invite);
			GameServer.RegisterOp("guild", "leave_guild", Leave);
			GameServer.RegisterOp("guild", "promote_guild_member_count", PromoteMemberCount);
			GameServer.RegisterOp("guild", "change_guild_member_rank", ChangeRank);
			GameServer.RegisterOp("guild", "fire_guild_member", Fire);
		}

		/// <summary>On accept the caller joins the guild as "member" and gets the attribute "guildName"; a decline changes nothing.</summary>
		private static Hashtable RespondToInvite(CgsRequest request)
		{
			bool accept = Accepts(request.payload["accept"]);
			string guildId = request.GetString("guild_id");
			if (accept)
			{
				if (GameServer.GroupOf(request.player.id, GuildType) != null) throw new CgsError(ERROR_IN_A_GUILD, "the caller is in a guild");
				ServerGroup group = GameServer.GetGroup(guildId);
				if (group == null || group.type != GuildType) throw new CgsError(ERROR_NO_GUILD, "no guild " + guildId);
				if (group.members.Count >= MaxSize(group)) throw new CgsError(ERROR_GUILD_FULL, "guild " + guildId + " is full");
				GameServer.SetGroupMember(group.name, request.player.id, "member");
				GameServer.SetAttribute(request.player.id, GuildNameAttribute, group.name);
				Boards.Guild(group.name);
			}
			Hashtable reply = new Hashtable();
			reply["guild_name"] = request.GetString("guild_name") ?? guildId;
			reply["accept"] = accept;
			return reply;
		}

		/// <summary>
		/// {"has_guild": false}, or the caller's guild: {"has_guild": true, "name", "attributes":
		/// {"max_size", "allow_application"}, "members": [{"id", "name", "role", "online", "gs": [per
		/// class]}] highest rank first, "price" and "promote_count" of the next member-place purchase
		/// (price 0 at the limit), "promote_members" (who bought), "salary", and the guild's rank and
		/// value on the guild leaderboards: "gs_rank", "total_gs", "vp_rank", "total_vp", and on the
		/// board of the tournament "tournament_id" (when sent) "tournament_rank", "tournament_vp"
		/// (rank 0 and value 0 when not on the board).
		/// </summary>
		private static Hashtable GetInfo(CgsRequest request)
		{
			Hashtable reply = new Hashtable();
			ServerGroup group = GameServer.GetGroup(GameServer.GroupOf(request.player.id, GuildType));
			reply["has_guild"] = group != null;
			if (group == null) return reply;

			Hashtable data = ServerData.Load(DataFile);
			reply["name"] = group.name;
			Hashtable attributes = new Hashtable();
			attributes["max_size"] = MaxSize(group);
			attributes["allow_application"] = GroupInt(group, "allow_application", 1);
			reply["attributes"] = attributes;
			List<string> ids = new List<string>(group.members.Keys);
			ids.Sort(delegate(string a, string b)
			{
				int byRank = RankOf(group, b).CompareTo(RankOf(group, a));
				return byRank != 0 ? byRank : string.CompareOrdinal(GameServer.InfoOf(a).nickName, GameServer.InfoOf(b).nickName);
			});
			ArrayList members = new ArrayList();
			foreach (string id in ids)
			{
				Hashtable member = new Hashtable();
				member["id"] = id;
				member["name"] = GameServer.InfoOf(id).nickName;
				member["role"] = RankOf(group, id);
				member["online"] = GameServer.IsOnline(id);
				member["gs"] = GearScores(id);
				members.Add(member);
			}
			reply["members"] = members;
			reply["price"] = Price(group);
			reply["promote_count"] = Whole(data, "promote_count");
			reply["promote_members"] = PromoteMembers(group);
			reply["salary"] = GroupInt(group, "salary", 0);
			AddBoard(reply, (string)data["gs_leaderboard"], group.name, "gs_rank", "total_gs");
			AddBoard(reply, (string)data["vp_leaderboard"], group.name, "vp_rank", "total_vp");
			string tournamentId = request.GetString("tournament_id");
			string tournamentBoard = string.IsNullOrEmpty(tournamentId) ? null : string.Format((string)data["tournament_leaderboard"], tournamentId);
			AddBoard(reply, tournamentBoard, group.name, "tournament_rank", "tournament_vp");
			return reply;
		}

		// The guild's rank and value on the board (0 and 0 when not on it, or no board).
		private static void AddBoard(Hashtable reply, string board, string guildName, string rankKey, string valueKey)
		{
			reply[rankKey] = 0;
			reply[valueKey] = 0;
			if (board == null) return;
			foreach (RankedLeaderboardEntry entry in GameServer.GetLeaderboardEntries(board, new List<string> { guildName }))
			{
				reply[rankKey] = entry.entryValueRank;
				reply[valueKey] = entry.value;
			}
		}

		// Each class's gear score from the player's "playerProfile" ([{"level", "gs"}] in class order).
		private static ArrayList GearScores(string playerId)
		{
			ArrayList scores = new ArrayList();
			ArrayList classes = EW3Json.jsonDecode(GameServer.GetAttribute(playerId, ProfileAttribute)) as ArrayList;
			foreach (object c in classes ?? new ArrayList())
			{
				Hashtable profile = c as Hashtable;
				scores.Add(profile != null && profile["gs"] is double ? (int)(double)profile["gs"] : 0);
			}
			return scores;
		}

		/// <summary>An elder or higher invites the player of that nickname ("name"): a "g_invite" mail.</summary>
		private static Hashtable Invite(CgsRequest request)
		{
			ServerGroup group = GuildOf(request.player);
			if (RankOf(group, request.player.id) < Elder) throw new CgsError(ERROR_NO_RIGHT, "only an elder or higher invites");
			string nickname = request.GetString("name");
			string invitedId = GameServer.FindPlayerByNickname(nickname);
			if (invitedId == null) throw new CgsError(ERROR_NO_PLAYER, "no player " + nickname);
			if (GameServer.GroupOf(invitedId, GuildType) != null) throw new CgsError(ERROR_IN_A_GUILD, nickname + " is in a guild");
			if (group.members.Count >= MaxSize(group)) throw new CgsError(ERROR_GUILD_FULL, "the guild is full");
			GameServer.SendGuildInvite(request.player.id, invitedId, group.name);
			Hashtable reply = new Hashtable();
			reply["name"] = nickname;
			return reply;
		}

		/// <summary>The caller leaves the guild; the leader only when alone, which ends the guild.</summary>
		private static Hashtable Leave(CgsRequest request)
		{
			ServerGroup group = GuildOf(request.player);
			if (RankOf(group, request.player.id) == Owner)
			{
				if (group.members.Count > 1) throw new CgsError(ERROR_OWNER_CANNOT_LEAVE, "the leader cannot leave while others remain");
				GameServer.DeleteGroup(group.name);
			}
			else
			{
				GameServer.RemoveGroupMember(group.name, request.player.id);
				Boards.Guild(group.name);
			}
			request.player.attributes.Remove(GuildNameAttribute);
			return new Hashtable();
		}

		/// <summary>
		/// Buys "promote_count" more member places for "price" hc (the price the caller saw). A price that
		/// differs from the current one buys nothing: status 0 with the current price. Else status 1,
		/// with the new "max_size", "hc_current", and the next purchase's "promote_count" and "price".
		/// </summary>
		private static Hashtable PromoteMemberCount(CgsRequest request)
		{
			ServerGroup group = GuildOf(request.player);
			Hashtable data = ServerData.Load(DataFile);
			int limit = Whole(data, "member_limit_count");
			int maxSize = MaxSize(group);
			if (maxSize >= limit) throw new CgsError(ERROR_MEMBER_LIMIT, "the guild has the most member places");
			int price = Price(group);
			int promoteCount = Whole(data, "promote_count");
			Hashtable reply = new Hashtable();
			if (request.GetInt("price", GameServer.ERROR_BAD_PAYLOAD) != price)
			{
				reply["status"] = 0;
				reply["max_size"] = maxSize;
				reply["promote_count"] = promoteCount;
				reply["price"] = price;
				return reply;
			}
			if (request.player.hc < price) throw new CgsError(ERROR_NOT_ENOUGH_HC, "not enough hc");

			request.player.AddCurrency(ServerPlayer.HC, -price);
			group.attributes["max_size"] = Math.Min(limit, maxSize + promoteCount);
			ArrayList buyers = PromoteMembers(group);
			if (!buyers.Contains(request.player.nickName)) buyers.Add(request.player.nickName);
			group.attributes["promote_members"] = buyers;
			reply["status"] = 1;
			reply["max_size"] = MaxSize(group);
			reply["hc_current"] = request.player.hc;
			reply["promote_count"] = promoteCount;
			reply["price"] = Price(group);
			return reply;
		}

		/// <summary>
		/// A vice leader or the leader promotes ("up": true) or demotes the member "member_id" of a lower
		/// rank by one; a promotion never reaches the caller's rank, except that the leader promoting a
		/// vice leader hands over the leadership (the caller becomes vice leader). Answers the members
		/// whose rank changed: {"members": [{"id", "role"}]}.
		/// </summary>
		private static Hashtable ChangeRank(CgsRequest request)
		{
			ServerGroup group = GuildOf(request.player);
			string memberId = MemberOf(group, request);
			bool up = Accepts(request.payload["up"]);
			int self = RankOf(group, request.player.id);
			int target = RankOf(group, memberId);
			if (memberId == request.player.id || self < ViceLeader || target >= self) throw new CgsError(ERROR_NO_RIGHT, "cannot change that member's rank");
			ArrayList changed = new ArrayList();
			if (up && target + 1 < self)
			{
				SetRank(group, memberId, target + 1, changed);
			}
			else if (up && self == Owner)
			{
				SetRank(group, memberId, Owner, changed);
				SetRank(group, request.player.id, ViceLeader, changed);
			}
			else if (!up && target > 0)
			{
				SetRank(group, memberId, target - 1, changed);
			}
			else
			{
				throw new CgsError(ERROR_NO_RIGHT, "cannot change that member's rank");
			}
			Hashtable reply = new Hashtable();
			reply["members"] = changed;
			return reply;
		}

		private static void SetRank(ServerGroup group, string playerId, int rank, ArrayList changed)
		{
			GameServer.SetGroupMember(group.name, playerId, Roles[rank]);
			Hashtable entry = new Hashtable();
			entry["id"] = playerId;
			entry["role"] = rank;
			changed.Add(entry);
		}

		/// <summary>
		/// A vice leader or the leader removes the member "member_id" of a lower rank, who is mailed a
		/// "g_fire" notice ({"name": the guild}) and a "system_op" mail {"op": "leave_guild"} that tells
		/// the member's game it left.
		/// </summary>
		private static Hashtable Fire(CgsRequest request)
		{
			ServerGroup group = GuildOf(request.player);
			string memberId = MemberOf(group, request);
			if (memberId == request.player.id || RankOf(group, request.player.id) < ViceLeader || RankOf(group, memberId) >= RankOf(group, request.player.id))
			{
				throw new CgsError(ERROR_NO_RIGHT, "cannot remove that member");
			}
			GameServer.RemoveGroupMember(group.name, memberId);
			GameServer.GetPlayer(memberId).attributes.Remove(GuildNameAttribute);
			Boards.Guild(group.name);
			Hashtable notice = new Hashtable();
			notice["name"] = group.name;
			GameServer.SendMail(request.player.id, memberId, "GuildFire", EW3Json.jsonEncode(notice), new List<string> { "g_fire" });
			Hashtable op = new Hashtable();
			op["op"] = "leave_guild";
			GameServer.SendMail(null, memberId, "SystemOp", EW3Json.jsonEncode(op), new List<string> { "system_op" });
			Hashtable reply = new Hashtable();
			reply["member_id"] = memberId;
			return reply;
		}

		// The caller's guild; fails with ERROR_NO_GUILD when the caller has none.
		private static ServerGroup GuildOf(ServerPlayer player)
		{
			ServerGroup group = GameServer.GetGroup(GameServer.GroupOf(player.id, GuildType));
			if (group == null) throw new CgsError(ERROR_NO_GUILD, "the caller is in no guild");
			return group;
		}

		// The payload's "member_id", a member of the guild.
		private static string MemberOf(ServerGroup group, CgsRequest request)
		{
			string memberId = request.GetString("member_id");
			if (memberId == null || !group.members.ContainsKey(memberId)) throw new CgsError(ERROR_NOT_MEMBER, "not a member: " + memberId);
			return memberId;
		}

		/// <summary>The member's rank: the index of its role in Roles (an unknown role ranks as member).</summary>
		public static int RankOf(ServerGroup group, string playerId)
		{
			string role;
			return group.members.TryGetValue(playerId, out role) ? Math.Max(0, Array.IndexOf(Roles, role)) : 0;
		}

		// The group attribute as a whole number, or the default when it is not one.
		private static int GroupInt(ServerGroup group, string name, int defaultValue)
		{
			object value;
			if (!group.attributes.TryGetValue(name, out value) || !(value is int || value is long || value is double)) return defaultValue;
			return Convert.ToInt32(value);
		}

		private static int MaxSize(ServerGroup group)
		{
			return GroupInt(group, "max_size", Whole(ServerData.Load(DataFile), "max_size"));
		}

		// The next purchase's price: by the purchases made so far, the last price repeating; 0 at the limit.
		private static int Price(ServerGroup group)
		{
			Hashtable data = ServerData.Load(DataFile);
			int maxSize = MaxSize(group);
			if (maxSize >= Whole(data, "member_limit_count")) return 0;
			ArrayList prices = (ArrayList)data["promote_prices"];
			int bought = Math.Max(0, (maxSize - Whole(data, "max_size")) / Whole(data, "promote_count"));
			return Convert.ToInt32(prices[Math.Min(bought, prices.Count - 1)]);
		}

		private static ArrayList PromoteMembers(ServerGroup group)
		{
			object buyers;
			return group.attributes.TryGetValue("promote_members", out buyers) && buyers is ArrayList ? new ArrayList((ArrayList)buyers) : new ArrayList();
		}

		private static int Whole(Hashtable data, string key)
		{
			if (!(data[key] is double)) throw new InvalidOperationException(DataFile + " has no " + key);
			return (int)(double)data[key];
		}

		// true, or 1 / "true" / "1"; false likewise; anything else is a bad payload.
		private static bool Accepts(object value)
		{
			if (value is bool) return (bool)value;
			if (value is double && ((double)value == 0 || (double)value == 1)) return (double)value == 1;
			string text = value as string;
			if (text == "true" || text == "1") return true;
			if (text == "false" || text == "0") return false;
			throw new CgsError(GameServer.ERROR_BAD_PAYLOAD, "accept is not true or false");
		}
	}
}
