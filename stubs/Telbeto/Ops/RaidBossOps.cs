// Stand-in for the game's custom game server ops of messageType "raidboss": the raid boss event of
// stubs/Telbeto/Data/raidboss.json (its time movable by GameServer.SetRaidBossEventTime). In each
// event a player has a few fights against each boss, waits cd_seconds after a fight unless paying
// cd_price hc, may buy the buff for buff_price hc, and wins soul shards from the bosses it beats. The
// soul shards won in the event are the player's score on the event's leaderboard ("raidboss_" and
// the event's id; extra info: the nickname). Times go out as Unix seconds, which the game reads on
// the Pacific clock (UTC-8) of TimeUtils.GetPSTDateTime with TimeUtils.ConvertFromUnixTimestamp.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Security.Cryptography;
using System.Text;
using Zenmetor.Utils;
using zenmetor.Telbeto.Server;

namespace zenmetor.Telbeto.Ops
{
	public class RaidBossOps : CgsOps
	{
		public const int ERROR_NOT_ENOUGH_CURRENCY = 148;
		public const int ERROR_NO_EVENT = 701;
		public const int ERROR_BAD_BOSS = 702;
		public const int ERROR_NO_FIGHTS_LEFT = 703;
		public const int ERROR_COOLDOWN = 704;
		public const int ERROR_NO_BATTLE = 705;
		public const int ERROR_BAD_SIGN = 706;
		public const int ERROR_BAD_DATA = 707;

		public const string InventoryAttribute = "inventory";
		private const string DataFile = "raidboss.json";
		// Key (and IV) of the "data" the game DES-encrypts (src/Utils.cs DesEncrypt).
		private static readonly byte[] Key = Encoding.ASCII.GetBytes("EW3gluon");

		public override void Register()
		{
			GameServer.RegisterOp("raidboss", "get_status", GetStatus);
			GameServer.RegisterOp("raidboss", "enter", Enter);
			GameServer.RegisterOp("raidboss", "get_waves_data", GetWavesData);
			GameServer.RegisterOp("raidboss", "battle_start", BattleStart);
			GameServer.RegisterOp("raidboss", "battle_end", BattleEnd);
		}

		// The event of now: the one running, the last one ended (in the break before the next), or
		// the first one when it has not begun.
		private class RaidEvent
		{
			public string id;
			public DateTime start;
			public DateTime end;
			public DateTime nextStart;
			public bool running;

			public string LeaderboardName { get { return "raidboss_" + id; } }
		}

		private static RaidEvent Current()
		{
			Hashtable data = ServerData.Load(DataFile);
			DateTime[] time = GameServer.RaidBossEventTime ?? new[] { Time(data, "start_time"), Time(data, "end_time"), Time(data, "next_start_time") };
			TimeSpan period = time[2] - time[0];
			if (!(time[0] < time[1] && time[1] <= time[2])) throw new InvalidOperationException(DataFile + ": the event needs start < end <= next start");
			DateTime now = DateTime.UtcNow;
			long n = now < time[0] ? 0 : (now - time[0]).Ticks / period.Ticks;
			RaidEvent raid = new RaidEvent();
			raid.start = time[0] + TimeSpan.FromTicks(period.Ticks * n);
			raid.end = time[1] + TimeSpan.FromTicks(period.Ticks * n);
			raid.nextStart = raid.start + period;
			raid.id = (string)data["event_id"] + "_" + n;
			raid.running = now >= raid.start && now < raid.end;
			return raid;
		}

		/// <summary>{"current_event": whether an event runs now, "cd_time": when the player's wait for the next fight ends (0: none)}.</summary>
		private static Hashtable GetStatus(CgsRequest request)
		{
			RaidEvent raid = Current();
			Hashtable reply = new Hashtable();
			reply["op_type"] = request.opType;
			reply["current_event"] = raid.running;
			reply["cd_time"] = CooldownTime(GameServer.GetRaidPlayer(request.player.id, raid.id));
			return reply;
		}

		/// <summary>
		/// The event: "id", "event_name", "starttime", "endtime", "next_event_start_time" (the one after
		/// it, or its own start while it has not begun), "lb_name", and the player's "my_rank" (0: not
		/// on the board), "soulshard" (won in it) and "progress" ([bosses beaten, bosses]).
		/// </summary>
		private static Hashtable Enter(CgsRequest request)
		{
			RaidEvent raid = Current();
			ServerRaidPlayer record = GameServer.GetRaidPlayer(request.player.id, raid.id);
			Hashtable reply = new Hashtable();
			reply["op_type"] = request.opType;
			reply["id"] = raid.id;
			reply["event_name"] = (string)ServerData.Load(DataFile)["event_name"];
			reply["starttime"] = Unix(raid.start);
			reply["endtime"] = Unix(raid.end);
			reply["next_event_start_time"] = Unix(DateTime.UtcNow < raid.start ? raid.start : raid.nextStart);
			reply["lb_name"] = raid.LeaderboardName;
			reply["my_rank"] = Rank(raid, request.player.id);
			reply["soulshard"] = record.soulShards;
			reply["progress"] = Progress(record);
			return reply;
		}

		/// <summary>
		/// The bosses ("waves": [id, npc icon, scene icon, gs, soul shards a win gives, level, min
		/// player level, max player level, time limit, fights left]), "progress", "cd_time",
		/// "my_rank", and the prices "cd_price", "buff_price" and the buff shown, "display_buff".
		/// </summary>
		private static Hashtable GetWavesData(CgsRequest request)
		{
			Hashtable data = ServerData.Load(DataFile);
			RaidEvent raid = Current();
			ServerRaidPlayer record = GameServer.GetRaidPlayer(request.player.id, raid.id);
			ArrayList waves = new ArrayList();
			foreach (Hashtable boss in Bosses())
			{
				waves.Add(new ArrayList { boss["id"], boss["npc_icon"], boss["scene_icon"], Whole(boss, "gs"), Whole(boss, "soulshard"), boss["level"], Whole(boss, "min_level"), Whole(boss, "max_level"), Whole(boss, "time_limit"), FightsLeft(record, boss) });
			}
			Hashtable reply = new Hashtable();
			reply["op_type"] = request.opType;
			reply["waves"] = waves;
			reply["progress"] = Progress(record);
			reply["cd_time"] = CooldownTime(record);
			reply["my_rank"] = Rank(raid, request.player.id);
			reply["cd_price"] = Whole(data, "cd_price");
			reply["buff_price"] = Whole(data, "buff_price");
			reply["display_buff"] = (double)data["display_buff"];
			return reply;
		}

		/// <summary>
		/// Starts a fight: "data" is the DES text of {"boss_id", "buff": "1"|"0", "clear_cd": "1"|"0"}.
		/// The event must run and the boss have fights left; a wait still running needs clear_cd,
		/// which pays cd_price hc, and the buff costs buff_price hc. Uses up one fight. The reply: the
		/// "token" the result is signed with, the server's copy of the inventory's "items" and the
		/// class's "skill" states for the game to check, "hc_current", and the "buff" factors (12, or
		/// none without the buff).
		/// </summary>
		private static Hashtable BattleStart(CgsRequest request)
		{
			Hashtable data = ServerData.Load(DataFile);
			Hashtable battle = Decrypt(request.GetString("data"));
			RaidEvent raid = Current();
			if (!raid.running) throw new CgsError(ERROR_NO_EVENT, "no raid boss event runs now");
			Hashtable boss = Boss(battle["boss_id"] as string);
			if (boss == null) throw new CgsError(ERROR_BAD_BOSS, "no boss " + battle["boss_id"]);
			ServerRaidPlayer record = GameServer.GetRaidPlayer(request.player.id, raid.id);
			if (FightsLeft(record, boss) <= 0) throw new CgsError(ERROR_NO_FIGHTS_LEFT, "no fights left against " + boss["id"]);
			bool buff = Flag(battle, "buff");
			bool waiting = record.cooldownUntil > DateTime.UtcNow;
			if (waiting && !Flag(battle, "clear_cd")) throw new CgsError(ERROR_COOLDOWN, "the next fight waits");
			int price = (waiting ? Whole(data, "cd_price") : 0) + (buff ? Whole(data, "buff_price") : 0);
			if (request.player.hc < price) throw new CgsError(ERROR_NOT_ENOUGH_CURRENCY, "not enough hc");

			request.player.AddCurrency(ServerPlayer.HC, -price);
			record.cooldownUntil = DateTime.MinValue;
			string bossId = (string)boss["id"];
			int fights;
			record.fights.TryGetValue(bossId, out fights);
			record.fights[bossId] = fights + 1;
			record.battleBossId = bossId;
			record.battleToken = Guid.NewGuid().ToString("N");

			Hashtable reply = new Hashtable();
			reply["op_type"] = request.opType;
			reply["token"] = record.battleToken;
			reply["items"] = InventoryCopy(request.player);
			reply["skill"] = new ArrayList();
			reply["hc_current"] = request.player.hc;
			reply["buff"] = buff ? (ArrayList)data["buff"] : new ArrayList();
			return reply;
		}

		/// <summary>
		/// Ends the fight under way: "data" is the DES text of {"pass": 1|0, "sign": MD5 of boss id,
		/// pass and token, "cost_items"}. A win gives the boss's soul shards, which count on the
		/// leaderboard too; either way the next fight waits cd_seconds. The reply holds the balances.
		/// </summary>
		private static Hashtable BattleEnd(CgsRequest request)
		{
			Hashtable battle = Decrypt(request.GetString("data"));
			RaidEvent raid = Current();
			ServerRaidPlayer record = GameServer.GetRaidPlayer(request.player.id, raid.id);
			if (record.battleToken == null) throw new CgsError(ERROR_NO_BATTLE, "no fight under way");
			if (!(battle["pass"] is double) || ((double)battle["pass"] != 0 && (double)battle["pass"] != 1)) throw new CgsError(ERROR_BAD_DATA, "pass is not 1 or 0");
			int pass = (int)(double)battle["pass"];
			if (battle["sign"] as string != Md5(record.battleBossId + pass + record.battleToken)) throw new CgsError(ERROR_BAD_SIGN, "the result's sign does not match");

			if (pass == 1)
			{
				int reward = Whole(Boss(record.battleBossId), "soulshard");
				request.player.AddCurrency(ServerPlayer.SOUL, reward);
				record.soulShards += reward;
				record.defeated.Add(record.battleBossId);
				GameServer.SetLeaderboardEntry(raid.LeaderboardName, request.player.id, record.soulShards, request.player.nickName);
			}
			record.cooldownUntil = DateTime.UtcNow.AddSeconds(Whole(ServerData.Load(DataFile), "cd_seconds"));
			record.battleBossId = null;
			record.battleToken = null;

			Hashtable reply = new Hashtable();
			reply["op_type"] = request.opType;
			reply["pass"] = pass;
			Rewards.AddBalances(reply, request.player);
			return reply;
		}

		private static ArrayList Bosses()
		{
			ArrayList bosses = ServerData.Load(DataFile)["bosses"] as ArrayList;
			if (bosses == null || bosses.Count == 0) throw new InvalidOperationException(DataFile + " has no bosses");
			return bosses;
		}

		private static Hashtable Boss(string id)
		{
			foreach (Hashtable boss in Bosses())
			{
				if ((string)boss["id"] == id) return boss;
			}
			return null;
		}

		private static int FightsLeft(ServerRaidPlayer record, Hashtable boss)
		{
			int fights;
			record.fights.TryGetValue((string)boss["id"], out fights);
			return Math.Max(0, Whole(boss, "count") - fights);
		}

		private static ArrayList Progress(ServerRaidPlayer record)
		{
			return new ArrayList { record.defeated.Count, Bosses().Count };
		}

		private static long CooldownTime(ServerRaidPlayer record)
		{
			return record.cooldownUntil > DateTime.UtcNow ? Unix(record.cooldownUntil) : 0;
		}

		// The player's rank on the event's board (from 1), or 0 when not on it.
		private static long Rank(RaidEvent raid, string playerId)
		{
			List<RankedLeaderboardEntry> entries = GameServer.GetLeaderboardEntries(raid.LeaderboardName, new List<string> { playerId });
			return entries.Count == 0 ? 0 : entries[0].entryValueRank;
		}

		// The items of the server's copy of the inventory (the attribute the inventory screen writes), or none.
		private static ArrayList InventoryCopy(ServerPlayer player)
		{
			string text = GameServer.GetAttribute(player.id, InventoryAttribute);
			Hashtable record = text == null ? null : EW3Json.jsonDecode(text) as Hashtable;
			return record != null && record["items"] is ArrayList ? (ArrayList)record["items"] : new ArrayList();
		}

		// A UTC time in whole Unix seconds.
		private static long Unix(DateTime utc)
		{
			return (long)Math.Floor((utc - new DateTime(1970, 1, 1)).TotalSeconds);
		}

		private static bool Flag(Hashtable battle, string key)
		{
			object value = battle[key];
			return "1".Equals(value) || (value is double && (double)value == 1) || (value is bool && (bool)value);
		}

		// The JSON object in the Base64 DES (CBC, PKCS7) text; CgsError(707) when it is not one.
		private static Hashtable Decrypt(string value)
		{
			try
			{
				byte[] bytes = Convert.FromBase64String(value ?? string.Empty);
				using (DES des = DES.Create())
				using (ICryptoTransform decryptor = des.CreateDecryptor(Key, Key))
				{
					Hashtable data = EW3Json.jsonDecode(Encoding.UTF8.GetString(decryptor.TransformFinalBlock(bytes, 0, bytes.Length))) as Hashtable;
					if (data == null) throw new CgsError(ERROR_BAD_DATA, "data is not a JSON object");
					return data;
				}
			}
			catch (FormatException)
			{
				throw new CgsError(ERROR_BAD_DATA, "data is not encrypted text");
			}
			catch (CryptographicException)
			{
				throw new CgsError(ERROR_BAD_DATA, "data does not decrypt");
			}
		}

		private static string Md5(string text)
		{
			using (MD5 md5 = MD5.Create())
			{
				StringBuilder hex = new StringBuilder();
				foreach (byte b in md5.ComputeHash(Encoding.UTF8.GetBytes(text))) hex.Append(b.ToString("x2"));
				return hex.ToString();
			}
		}

		private static DateTime Time(Hashtable data, string key)
		{
			return DateTime.ParseExact((string)data[key], "yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture, DateTimeStyles.AssumeUniversal | DateTimeStyles.AdjustToUniversal);
		}

		private static int Whole(Hashtable data, string key)
		{
			double value = data[key] is double ? (double)data[key] : -1;
			if (value < 0 || value > int.MaxValue || value != Math.Floor(value)) throw new InvalidOperationException(DataFile + ": bad " + key);
			return (int)value;
		}
	}
}
