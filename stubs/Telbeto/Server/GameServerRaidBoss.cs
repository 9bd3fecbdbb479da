// Stand-in for the game's server: its records of the raid boss event, which RaidBossOps plays. The
// event's time (UTC) comes from stubs/Telbeto/Data/raidboss.json unless a test has moved it; each
// player's record belongs to one event and starts afresh in the next.
using System;
using System.Collections.Generic;

namespace zenmetor.Telbeto.Server
{
	/// <summary>One player's part in one raid boss event.</summary>
	public class ServerRaidPlayer
	{
		public string eventId;
		/// <summary>The soul shards won from the bosses in the event: the player's score on its leaderboard.</summary>
		public int soulShards;
		/// <summary>The fights begun against each boss, and the bosses beaten at least once.</summary>
		public Dictionary<string, int> fights = new Dictionary<string, int>();
		public HashSet<string> defeated = new HashSet<string>();
		/// <summary>Until when (UTC) the next fight waits, unless the wait is paid off.</summary>
		public DateTime cooldownUntil;
		/// <summary>The fight under way: its boss and the token its result is signed with (null when none).</summary>
		public string battleBossId;
		public string battleToken;
	}

	public static partial class GameServer
	{
		private static DateTime[] _raidBossEventTime;
		private static Dictionary<string, ServerRaidPlayer> _raidPlayers = new Dictionary<string, ServerRaidPlayer>();

		private static void ResetRaidBoss()
		{
			_raidBossEventTime = null;
			_raidPlayers.Clear();
		}

		/// <summary>
		/// Moves the raid boss event: it runs from start to end (UTC) and again every (nextStart -
		/// start) after, the next one starting at nextStart.
		/// </summary>
		public static void SetRaidBossEventTime(DateTime start, DateTime end, DateTime nextStart)
		{
			if (!(start < end && end <= nextStart)) throw new ArgumentException("the raid boss event needs start < end <= nextStart");
			_raidBossEventTime = new[] { start, end, nextStart };
		}

		/// <summary>The event's time set by SetRaidBossEventTime ({start, end, nextStart}), or null for the data file's.</summary>
		internal static DateTime[] RaidBossEventTime
		{
			get { return _raidBossEventTime; }
		}

		/// <summary>The player's record in the event, new when the player has none in it yet.</summary>
		public static ServerRaidPlayer GetRaidPlayer(string playerId, string eventId)
		{
			RequirePlayer(playerId);
			ServerRaidPlayer record;
			if (!_raidPlayers.TryGetValue(playerId, out record) || record.eventId != eventId)
			{
				record = new ServerRaidPlayer();
				record.eventId = eventId;
				_raidPlayers[playerId] = record;
			}
			return record;
		}
	}
}
