// Stand-in for the game server SDK (zenmetor.Telbeto): a player's id and nickname, and the named
// attribute values the server keeps for players and groups.
using System.Collections.Generic;

namespace zenmetor.Telbeto
{
	/// <summary>A player as the server names it. Two infos are equal when their player ids are.</summary>
	public class PlayerInfo
	{
		public string playerId;
		public string nickName;

		public PlayerInfo(string playerId, string nickName)
		{
			this.playerId = playerId;
			this.nickName = nickName;
		}

		public override bool Equals(object obj)
		{
			PlayerInfo other = obj as PlayerInfo;
			return other != null && other.playerId == playerId;
		}

		public override int GetHashCode()
		{
			return playerId == null ? 0 : playerId.GetHashCode();
		}

		public override string ToString()
		{
			return nickName + " (" + playerId + ")";
		}
	}

	public class PlayerAttribute
	{
		public string name;
		public string value;

		public PlayerAttribute(string name, string value)
		{
			this.name = name;
			this.value = value;
		}
	}

	public class GroupAttribute
	{
		public string name;
		public object value;

		public GroupAttribute(string name, object value)
		{
			this.name = name;
			this.value = value;
		}
	}

	/// <summary>One player's info with the attributes that were asked for (those it has).</summary>
	public class PlayerAndAttributes
	{
		public PlayerInfo playerInfo;
		public List<PlayerAttribute> attributes = new List<PlayerAttribute>();
	}

	/// <summary>A leaderboard row: the owner (a player id or a group name), its value and rank.</summary>
	public class RankedLeaderboardEntry
	{
		public string ownerId;
		public long value;
		public string extraInfo;
		public long entryValueRank;
	}
}
