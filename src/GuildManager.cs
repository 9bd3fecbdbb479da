using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using zenmetor.Telbeto;

/// <summary>
/// The player's guild: whether the player is in one, the guild's data and members as the server last
/// told them, and the guild requests (invites and their answers, leave, member places, ranks, removal).
/// </summary>
public class GuildManager : MonoBehaviour
{
	public static GuildManager Instance { get; private set; }

	public bool HasGuild { get; private set; }
	public string GuildName { get; private set; }

	/// <summary>The member roles from lowest to highest: member, elder, vice leader, leader (the owner).</summary>
	public static readonly int[] RANKS = { 0, 1, 2, 3 };

	// The guild as the server last told it (get_guild_info), changed by the answers to the guild ops.
	private readonly Hashtable _attributes = new Hashtable();
	public List<GuildMember> Members = new List<GuildMember>();
	public GuildMember OwnerMember { get; private set; }
	public GuildMember SelfMember { get; private set; }
	public int OnlineMemberCount { get; private set; }
	// Ranks and values of the guild on the guild leaderboards (rank 0: not on the board).
	public int LeaderboardRank { get; private set; }
	public int TotalGs { get; private set; }
	public int AllTimeVpRank { get; private set; }
	public int TotalVp { get; private set; }
	public int CurrentVp { get; private set; }
	public int CurrentVpRank { get; private set; }
	public int Salary { get; private set; }
	// The next member-limit purchase: its hc price and how many places it adds; who bought one so far.
	public int PromotePrice;
	public int PromoteCount;
	public List<string> PromoteMembers = new List<string>();

	private bool _requested;

	public string Name
	{
		get { return GuildName; }
	}

	public int guildSize
	{
		get { return Members.Count; }
	}

	void Awake()
	{
		Instance = this;
	}

	void Update()
	{
		// Once signed in, learns whether the player is in a guild.
		if (!_requested && Gluon.Instance.IsAuthenticated())
		{
			_requested = true;
			refreshGuild(null);
		}
	}

	/// <summary>
	/// Opens the guild screen, in place of the town when asked from it, or tells that the guild
	/// server is down.
	/// </summary>
	public void tryToOpenGuildUI(bool fromTown)
	{
		if (!LiveOpsManager.instance.IsGuildServerEnable)
		{
			UIMessageBoxManager.Instance.ShowMessageBox(Localization.instance.Get("IDS_SERVER_DOWN_GUILD"));
			return;
		}
		if (fromTown)
		{
			UIManager.Instance.CloseUI("TownHome");
		}
		UIManager.Instance.OpenUI("Guild");
	}

	public void OnNewJoinedGuild(string guildName)
	{
		HasGuild = true;
		GuildName = guildName;
		PlayerInfoManager.Singleton.LocalPlayerInfo._guildName = guildName;
	}

	public void OnNewLeavedGuild()
	{
		HasGuild = false;
		GuildName = null;
		PlayerInfoManager.Singleton.LocalPlayerInfo._guildName = null;
	}

	/// <summary>Accepts or declines the invite to a guild; the callback hears the server's answer.</summary>
	public void responseGuildInvite(bool accept, string guildName, string guildId, string inviterId, CGSCallback callback)
	{
		Hashtable request = new Hashtable();
		request["accept"] = accept;
		request["guild_name"] = guildName;
		request["guild_id"] = guildId;
		request["inviter"] = inviterId;
		GluonCGSManager.Instance.Send("guild", GluonCGSManager.CGSMessageOP.response_guild_invite, request, callback);
	}

	/// <summary>Asks the server for the player's guild and takes it in; the callback (may be null) hears the answer.</summary>
	public void refreshGuild(CGSCallback callback)
	{
		Hashtable request = new Hashtable();
		TournamentData tournament = TournamentManager.Instance.GetCurrentTournament(TournamentTypes.Normal);
		if (tournament != null)
		{
			request["tournament_id"] = tournament._id;
		}
		GluonCGSManager.Instance.Send("guild", GluonCGSManager.CGSMessageOP.get_guild_info, request, new Reply(LoadFrom, callback));
	}

	// {"has_guild", "name", "attributes": {"max_size", "allow_application"}, "members": [...], "price",
	// "promote_count", "promote_members", "salary", "gs_rank", "total_gs", "vp_rank", "total_vp",
	// "tournament_vp", "tournament_rank"}
	private void LoadFrom(Hashtable ht)
	{
		clearGuild();
		if (!(ht["has_guild"] is bool) || !(bool)ht["has_guild"])
		{
			OnNewLeavedGuild();
			return;
		}
		OnNewJoinedGuild((string)ht["name"]);
		Hashtable attributes = ht["attributes"] as Hashtable;
		if (attributes != null)
		{
			foreach (DictionaryEntry entry in attributes)
			{
				_attributes[entry.Key] = Convert.ToInt32(entry.Value);
			}
		}
		foreach (Hashtable entry in (ArrayList)ht["members"])
		{
			GuildMember member = new GuildMember();
			member.LoadFrom(entry);
			Members.Add(member);
		}
		FindOwnerAndSelf();
		foreach (object name in (ArrayList)ht["promote_members"])
		{
			PromoteMembers.Add((string)name);
		}
		PromotePrice = Convert.ToInt32(ht["price"]);
		PromoteCount = Convert.ToInt32(ht["promote_count"]);
		Salary = Convert.ToInt32(ht["salary"]);
		LeaderboardRank = Convert.ToInt32(ht["gs_rank"]);
		TotalGs = Convert.ToInt32(ht["total_gs"]);
		AllTimeVpRank = Convert.ToInt32(ht["vp_rank"]);
		TotalVp = Convert.ToInt32(ht["total_vp"]);
		CurrentVp = Convert.ToInt32(ht["tournament_vp"]);
		CurrentVpRank = Convert.ToInt32(ht["tournament_rank"]);
		resetOnlineCount();
	}

	private void FindOwnerAndSelf()
	{
		OwnerMember = Members.Find(m => (int)m._attrs["role"] == RANKS[RANKS.Length - 1]);
		SelfMember = Members.Find(m => m._id == Gluon.Instance.playerInfo.playerId);
	}

	/// <summary>Forgets the guild's data (members, attributes, ranks); HasGuild and the name stay.</summary>
	public void clearGuild()
	{
		_attributes.Clear();
		Members.Clear();
		OwnerMember = null;
		SelfMember = null;
		OnlineMemberCount = 0;
		LeaderboardRank = TotalGs = AllTimeVpRank = TotalVp = CurrentVp = CurrentVpRank = Salary = 0;
		PromotePrice = PromoteCount = 0;
		PromoteMembers.Clear();
	}

	/// <summary>The guild attribute ("max_size", "allow_application"): an int, or null when unknown.</summary>
	public object getAttribute(string name)
	{
		return _attributes[name];
	}

	public void setAttribute(string name, int value)
	{
		_attributes[name] = value;
	}

	public bool HasPromoteMemCount(string name)
	{
		return PromoteMembers.Contains(name);
	}

	/// <summary>Counts the members online again and shows the count on the guild panel.</summary>
	public void resetOnlineCount()
	{
		OnlineMemberCount = Members.FindAll(m => m._online).Count;
		UIGuildTotalPanel.setOnlineCount();
	}

	private static int RoleOf(GuildMember member)
	{
		return (int)member._attrs["role"];
	}

	/// <summary>
	/// Whether the player may promote (up) or demote the member: a vice leader or the leader, over a
	/// member of a lower role. Promoting never reaches the player's own role, except that the leader
	/// may hand leadership to a vice leader; demoting stops at the lowest role.
	/// </summary>
	public bool canChangeRank(GuildMember member, bool up)
	{
		if (SelfMember == null || member == SelfMember)
		{
			return false;
		}
		int self = RoleOf(SelfMember);
		int target = RoleOf(member);
		if (self < RANKS[2] || target >= self)
		{
			return false;
		}
		if (up)
		{
			return target + 1 < self || self == RANKS[3];
		}
		return target > RANKS[0];
	}

	/// <summary>Whether the player may remove the member: a vice leader or the leader, over a lower role.</summary>
	public bool canFire(GuildMember member)
	{
		return SelfMember != null && member != SelfMember && RoleOf(SelfMember) >= RANKS[2] && RoleOf(member) < RoleOf(SelfMember);
	}

	/// <summary>Invites the player of that nickname; the invite arrives as a mail.</summary>
	public void invite(string nickname, CGSCallback callback)
	{
		Hashtable request = new Hashtable();
		request["name"] = nickname;
		GluonCGSManager.Instance.Send("guild", GluonCGSManager.CGSMessageOP.guild_invite, request, callback);
	}

	public void leaveGuild(CGSCallback callback)
	{
		GluonCGSManager.Instance.Send("guild", GluonCGSManager.CGSMessageOP.leave_guild, new Hashtable(), callback);
	}

	/// <summary>Buys PromoteCount more member places at PromotePrice hc; the server answers status 0 when its price differs.</summary>
	public void PromoteMemberCount(CGSCallback callback)
	{
		Hashtable request = new Hashtable();
		request["price"] = PromotePrice;
		GluonCGSManager.Instance.Send("guild", GluonCGSManager.CGSMessageOP.promote_guild_member_count, request, callback);
	}

	/// <summary>Promotes (up) or demotes the member; the new roles are taken in before the callback hears.</summary>
	public void changeMemberRank(bool up, GuildMember member, CGSCallback callback)
	{
		Hashtable request = new Hashtable();
		request["member_id"] = member._id;
		request["up"] = up;
		GluonCGSManager.Instance.Send("guild", GluonCGSManager.CGSMessageOP.change_guild_member_rank, request, new Reply(ApplyRoles, callback));
	}

	// {"members": [{"id", "role"}]}: the members whose role changed.
	private void ApplyRoles(Hashtable ht)
	{
		foreach (Hashtable entry in (ArrayList)ht["members"])
		{
			GuildMember member = Members.Find(m => m._id == (string)entry["id"]);
			if (member != null)
			{
				member._attrs["role"] = Convert.ToInt32(entry["role"]);
			}
		}
		FindOwnerAndSelf();
	}

	/// <summary>Removes the member from the guild; the member is dropped from Members before the callback hears.</summary>
	public void fireMember(GuildMember member, CGSCallback callback)
	{
		Hashtable request = new Hashtable();
		request["member_id"] = member._id;
		GluonCGSManager.Instance.Send("guild", GluonCGSManager.CGSMessageOP.fire_guild_member, request, new Reply(delegate { Members.Remove(member); }, callback));
	}

	/// <summary>Takes a successful answer into the guild's data, then passes every answer on to the callback.</summary>
	private class Reply : CGSCallback
	{
		private readonly Action<Hashtable> _apply;
		private readonly CGSCallback _callback;

		public Reply(Action<Hashtable> apply, CGSCallback callback)
		{
			_apply = apply;
			_callback = callback;
		}

		public void OnCGSSuccess(CGSMessage msg)
		{
			_apply(msg.Table);
			if (_callback != null) _callback.OnCGSSuccess(msg);
		}

		public void OnCGSError(CGSMessage msg)
		{
			if (_callback != null) _callback.OnCGSError(msg);
		}

		public void OnCGSLogicError(string opType, int errorCode)
		{
			if (_callback != null) _callback.OnCGSLogicError(opType, errorCode);
		}
	}
}
