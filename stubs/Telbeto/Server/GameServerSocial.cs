// Stand-in for the game's server (in-process, behind the zenmetor.Telbeto SDK stand-in): mail boxes,
// private messages, friends, invite codes, groups and leaderboards, kept in memory.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using Zenmetor.Utils;
using zenmetor.Telbeto;

namespace zenmetor.Telbeto.Server
{
	public static partial class GameServer
	{
		private class LeaderboardRow
		{
			public string ownerId;
			public long value;
			public string extraInfo;
			public long seq;
		}

		private static Dictionary<string, List<ServerMail>> _mailboxes = new Dictionary<string, List<ServerMail>>();
		private static Dictionary<string, ServerGroup> _groups = new Dictionary<string, ServerGroup>();
		private static Dictionary<string, Dictionary<string, LeaderboardRow>> _leaderboards = new Dictionary<string, Dictionary<string, LeaderboardRow>>();
		private static long _seq;
		// Invite codes made so far; the next code is made from this count.
		private static long _inviteCodeCount;

		private static void ResetSocial()
		{
			_mailboxes.Clear();
			_groups.Clear();
			_leaderboards.Clear();
			_inviteCodeCount = 0;
		}

		// ---- mail ----

		/// <summary>Puts a mail in the recipient's box (fromId null: from the game) and returns its id.</summary>
		public static string SendMail(string fromId, string toId, string subject, string body, List<string> tags)
		{
			if (GetPlayer(toId) == null) throw new ServerError(ErrorType.UNKNOWN_MAIL_RECEIPENT, "no player " + toId);
			if (!string.IsNullOrEmpty(fromId)) RequirePlayer(fromId);
			ServerMail mail = new ServerMail();
			mail.id = Guid.NewGuid().ToString("N");
			mail.fromId = fromId;
			mail.toId = toId;
			mail.subject = subject;
			mail.body = body;
			if (tags != null) mail.tags.AddRange(tags);
			mail.createDate = DateTime.Now;
			mail.seq = ++_seq;
			Mailbox(toId).Add(mail);

			MailMessageNotification notification = new MailMessageNotification();
			notification.message = mail.ToMailMessage();
			Push(toId, notification);
			return mail.id;
		}

		private static List<ServerMail> Mailbox(string playerId)
		{
			List<ServerMail> box;
			if (!_mailboxes.TryGetValue(playerId, out box)) _mailboxes[playerId] = box = new List<ServerMail>();
			return box;
		}

		/// <summary>
		/// One page (pageIndex from 0) of the player's mail, newest first; only unread mail if asked,
		/// and only mail with one of the tags when tags are given.
		/// </summary>
		public static List<ServerMail> GetMail(string playerId, int pageIndex, int pageSize, bool unreadOnly, List<string> tags)
		{
			RequirePlayer(playerId);
			List<ServerMail> found = Mailbox(playerId).FindAll(delegate(ServerMail m)
			{
				return (!unreadOnly || !m.isRead) && (tags == null || tags.Count == 0 || m.tags.Exists(tags.Contains));
			});
			found.Sort(delegate(ServerMail a, ServerMail b) { return b.seq.CompareTo(a.seq); });
			int start = Math.Max(0, pageIndex) * pageSize;
			return start >= found.Count ? new List<ServerMail>() : found.GetRange(start, Math.Min(pageSize, found.Count - start));
		}

		public static void GetInboxStatus(string playerId, out long total, out long unread)
		{
			RequirePlayer(playerId);
			List<ServerMail> box = Mailbox(playerId);
			total = box.Count;
			unread = box.FindAll(delegate(ServerMail m) { return !m.isRead; }).Count;
		}

		public static void MarkMailAsRead(string playerId, string mailId)
		{
			FindMail(playerId, mailId).isRead = true;
		}

		public static void DeleteMail(string playerId, string mailId)
		{
			Mailbox(playerId).Remove(FindMail(playerId, mailId));
		}

		/// <summary>The mail in the player's box, or null.</summary>
		internal static ServerMail MailOrNull(string playerId, string mailId)
		{
			return Mailbox(RequirePlayer(playerId).id).Find(delegate(ServerMail m) { return m.id == mailId; });
		}

		private static ServerMail FindMail(string playerId, string mailId)
		{
			ServerMail mail = Mailbox(RequirePlayer(playerId).id).Find(delegate(ServerMail m) { return m.id == mailId; });
			if (mail == null) throw new ServerError(ErrorType.INVALID_MAIL_ID, "no mail " + mailId);
			return mail;
		}

		// ---- private messages ----

		/// <summary>Delivers the text to the recipient if signed in on the device; nothing is stored.</summary>
		public static void SendPrivateMessage(string fromId, string toId, string text)
		{
			ServerPlayer from = RequirePlayer(fromId);
			if (GetPlayer(toId) == null) throw new ServerError(ErrorType.UNKNOWN_CHAT_RECEIPENT, "no player " + toId);
			ReceivePrivateMessageNotification notification = new ReceivePrivateMessageNotification();
			notification.fromPlayerInfo = from.ToPlayerInfo();
			notification.message = text;
			notification.timestamp = DateTime.Now;
			Push(toId, notification);
		}

		// ---- friends ----

		/// <summary>The player's friends: the ids in the player's attribute "FriendList" (a JSON array).</summary>
		public static List<string> GetFriends(string playerId)
		{
			List<string> friends = new List<string>();
			ArrayList list = EW3Json.jsonDecode(GetAttribute(playerId, "FriendList")) as ArrayList;
			if (list == null) return friends;
			foreach (object id in list)
			{
				if (id is string && !friends.Contains((string)id)) friends.Add((string)id);
			}
			return friends;
		}

		/// <summary>Makes the two players friends (each in the other's "FriendList") and drops their friend requests.</summary>
		public static void AddFriends(string playerId, string otherId)
		{
			ServerPlayer player = RequirePlayer(playerId);
			ServerPlayer other = RequirePlayer(otherId);
			if (player == other) throw new ServerError(ErrorType.INVALID_PLAYERID, "a player cannot befriend itself");
			AddToFriendList(player, other.id);
			AddToFriendList(other, player.id);
			player.friendRequestsFrom.Remove(other.id);
			other.friendRequestsFrom.Remove(player.id);
		}

		private static void AddToFriendList(ServerPlayer player, string friendId)
		{
			List<string> friends = GetFriends(player.id);
			if (friends.Contains(friendId)) return;
			friends.Add(friendId);
			player.attributes["FriendList"] = EW3Json.jsonEncode(friends);
		}

		// ---- invite codes ----

		/// <summary>Gives the player an invite code if it has none, and returns its code.</summary>
		internal static string MakeInviteCode(ServerPlayer player)
		{
			if (player.inviteCode != null) return player.inviteCode;
			// n -> n*1000003+7654321 mod 36^6 is one-to-one, so codes differ and repeat from run to run.
			const string Digits = "0123456789ABCDEFGHIJKLMNOPQRSTUVWXYZ";
			const long Codes = 36L * 36 * 36 * 36 * 36 * 36;
			long n = (++_inviteCodeCount * 1000003L + 7654321L) % Codes;
			StringBuilder code = new StringBuilder();
			for (int i = 0; i < 6; i++, n /= 36) code.Insert(0, Digits[(int)(n % 36)]);
			return player.inviteCode = code.ToString();
		}

		/// <summary>The player whose invite code it is, or null.</summary>
		internal static ServerPlayer FindPlayerByInviteCode(string code)
		{
			if (string.IsNullOrEmpty(code)) return null;
			foreach (ServerPlayer player in _players.Values)
			{
				if (player.inviteCode == code) return player;
			}
			return null;
		}

		// ---- groups ----

		/// <summary>Makes a group (type "clan" for a guild) with its owner as the first member, role "owner".</summary>
		public static ServerGroup CreateGroup(string name, string type, string ownerId)
		{
			if (_groups.ContainsKey(name)) throw new ServerError(ErrorType.GROUP_ALREADY_EXISTS, "group " + name + " exists");
			RequirePlayer(ownerId);
			ServerGroup group = new ServerGroup();
			group.name = name;
			group.type = type;
			group.members[ownerId] = "owner";
			_groups[name] = group;
			return group;
		}

		/// <summary>The group, or null.</summary>
		public static ServerGroup GetGroup(string name)
		{
			ServerGroup group;
			return name != null && _groups.TryGetValue(name, out group) ? group : null;
		}

		private static ServerGroup RequireGroup(string name)
		{
			ServerGroup group = GetGroup(name);
			if (group == null) throw new ServerError(ErrorType.GROUP_DOES_NOT_EXIST, "no group " + name);
			return group;
		}

		/// <summary>Adds the player to the group, or changes the member's role.</summary>
		public static void SetGroupMember(string groupName, string playerId, string role)
		{
			RequirePlayer(playerId);
			RequireGroup(groupName).members[playerId] = role;
		}

		public static void RemoveGroupMember(string groupName, string playerId)
		{
			RequireGroup(groupName).members.Remove(playerId);
		}

		public static void DeleteGroup(string groupName)
		{
			_groups.Remove(RequireGroup(groupName).name);
		}

		/// <summary>The name of a group of the type that the player is a member of, or null.</summary>
		public static string GroupOf(string playerId, string type)
		{
			foreach (ServerGroup group in _groups.Values)
			{
				if (group.type == type && group.members.ContainsKey(playerId)) return group.name;
			}
			return null;
		}

		/// <summary>Mails the player an invite to the group (tag "g_invite", body {"name", "id"}) from the inviter; returns the mail's id.</summary>
		public static string SendGuildInvite(string fromId, string toId, string groupName)
		{
			RequireGroup(groupName);
			Hashtable body = new Hashtable();
			body["name"] = groupName;
			body["id"] = groupName;
			return SendMail(fromId, toId, "GuildInvite", EW3Json.jsonEncode(body), new List<string> { "g_invite" });
		}

		public static void SetGroupAttribute(string groupName, string name, object value)
		{
			RequireGroup(groupName).attributes[name] = value;
		}

		/// <summary>A member of the group sets its attributes.</summary>
		internal static void SetGroupAttributes(string playerId, string groupName, string groupType, List<GroupAttribute> attributes)
		{
			ServerGroup group = RequireGroup(groupName);
			if (groupType != null && group.type != groupType) throw new ServerError(ErrorType.GROUP_DOES_NOT_EXIST, "no " + groupType + " group " + groupName);
			if (!group.members.ContainsKey(playerId)) throw new ServerError(ErrorType.CANNOT_PROCESS_REQUEST, "not a member of " + groupName);
			foreach (GroupAttribute a in attributes) group.attributes[a.name] = a.value;
		}

		// ---- leaderboards ----

		/// <summary>Sets the owner's row (owner: a player id or a group name); a new value ranks after equal ones.</summary>
		public static void SetLeaderboardEntry(string leaderboard, string ownerId, long value, string extraInfo)
		{
			Dictionary<string, LeaderboardRow> rows;
			if (!_leaderboards.TryGetValue(leaderboard, out rows)) _leaderboards[leaderboard] = rows = new Dictionary<string, LeaderboardRow>();
			LeaderboardRow row = new LeaderboardRow();
			row.ownerId = ownerId;
			row.value = value;
			row.extraInfo = extraInfo;
			row.seq = ++_seq;
			rows[ownerId] = row;
		}

		// Rows by value, highest first; equal values by who got there first.
		private static List<LeaderboardRow> Ranked(string leaderboard)
		{
			Dictionary<string, LeaderboardRow> rows;
			List<LeaderboardRow> ranked = _leaderboards.TryGetValue(leaderboard, out rows) ? new List<LeaderboardRow>(rows.Values) : new List<LeaderboardRow>();
			ranked.Sort(delegate(LeaderboardRow a, LeaderboardRow b) { return a.value != b.value ? b.value.CompareTo(a.value) : a.seq.CompareTo(b.seq); });
			return ranked;
		}

		private static RankedLeaderboardEntry Entry(LeaderboardRow row, long rank)
		{
			RankedLeaderboardEntry entry = new RankedLeaderboardEntry();
			entry.ownerId = row.ownerId;
			entry.value = row.value;
			entry.extraInfo = row.extraInfo;
			entry.entryValueRank = rank;
			return entry;
		}

		/// <summary>The rows of the given owners that exist, with their ranks (from 1), best first.</summary>
		public static List<RankedLeaderboardEntry> GetLeaderboardEntries(string leaderboard, List<string> ownerIds)
		{
			List<RankedLeaderboardEntry> entries = new List<RankedLeaderboardEntry>();
			List<LeaderboardRow> ranked = Ranked(leaderboard);
			for (int i = 0; i < ranked.Count; i++)
			{
				if (ownerIds.Contains(ranked[i].ownerId)) entries.Add(Entry(ranked[i], i + 1));
			}
			return entries;
		}

		/// <summary>
		/// The rows ranked firstRank to lastRank (from 1); each entryValueRank counts from 1 at
		/// firstRank, as the game's lists read it. total is the number of rows of the board.
		/// </summary>
		public static List<RankedLeaderboardEntry> GetLeaderboardRange(string leaderboard, long firstRank, long lastRank, out long total)
		{
			List<RankedLeaderboardEntry> entries = new List<RankedLeaderboardEntry>();
			List<LeaderboardRow> ranked = Ranked(leaderboard);
			total = ranked.Count;
			for (long rank = Math.Max(1, firstRank); rank <= lastRank && rank <= ranked.Count; rank++)
			{
				entries.Add(Entry(ranked[(int)rank - 1], rank - Math.Max(1, firstRank) + 1));
			}
			return entries;
		}
	}
}
