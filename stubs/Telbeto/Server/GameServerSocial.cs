// Stand-in for the game's server (in-process, behind the zenmetor.Telbeto SDK stand-in): mail boxes,
// private messages, groups and leaderboards, kept in memory.
using System;
using System.Collections.Generic;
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

		private static void ResetSocial()
		{
			_mailboxes.Clear();
			_groups.Clear();
			_leaderboards.Clear();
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
