// Stand-in for the game's custom game server ops of messageType "starter": the starter daily bonus
// (stubs/Telbeto/Data/starter_bonus.json). Day 1 is the day the player was made, on the Pacific
// clock (UTC-8, the clock of the game's events: TimeUtils.GetPSTDateTime), and each of the 7 days'
// packs can be claimed on its own day only; from day 8 on the bonus is over. Times go out as Unix
// seconds, which the game reads on the Pacific clock with TimeUtils.ConvertFromUnixTimestamp.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using zenmetor.Telbeto.Server;

namespace zenmetor.Telbeto.Ops
{
	public class StarterBonusOps : CgsOps
	{
		public const int ERROR_ALREADY_CLAIMED = 601;
		public const int ERROR_BONUS_OVER = 602;

		public const int Days = 7;
		private const string DataFile = "starter_bonus.json";

		public override void Register()
		{
			GameServer.RegisterOp("starter", "received_info", ReceivedInfo);
			GameServer.RegisterOp("starter", "gift_info", GiftInfo);
			GameServer.RegisterOp("starter", "claim", Claim);
		}

		/// <summary>
		/// {"current_day": 1 to 7 (8 once over), "state": 1 while today's pack waits, else 0, "time":
		/// now, "received_history": the days claimed}.
		/// </summary>
		private static Hashtable ReceivedInfo(CgsRequest request)
		{
			ServerPlayer player = request.player;
			int day = CurrentDay(player);
			List<int> claimed = new List<int>(player.starterDaysClaimed);
			claimed.Sort();

			Hashtable reply = new Hashtable();
			reply["op_type"] = request.opType;
			reply["current_day"] = day;
			reply["state"] = day <= Days && !claimed.Contains(day) ? 1 : 0;
			reply["time"] = UnixSeconds(Pacific(DateTime.UtcNow));
			reply["received_history"] = new ArrayList(claimed);
			return reply;
		}

		/// <summary>{"info": {"1": {"resourceId", "gift_list": [{prop_id, count}]}, ... "7": ...}}.</summary>
		private static Hashtable GiftInfo(CgsRequest request)
		{
			Hashtable info = new Hashtable();
			for (int day = 1; day <= Days; day++)
			{
				Hashtable entry = new Hashtable();
				entry["resourceId"] = ResourceId(day);
				entry["gift_list"] = GiftList(day);
				info[day.ToString(CultureInfo.InvariantCulture)] = entry;
			}
			Hashtable reply = new Hashtable();
			reply["op_type"] = request.opType;
			reply["info"] = info;
			return reply;
		}

		/// <summary>Gives today's pack, once: {"day", "items": the items given, balances}.</summary>
		private static Hashtable Claim(CgsRequest request)
		{
			ServerPlayer player = request.player;
			int day = CurrentDay(player);
			if (day > Days) throw new CgsError(ERROR_BONUS_OVER, "the starter bonus is over");
			if (player.starterDaysClaimed.Contains(day)) throw new CgsError(ERROR_ALREADY_CLAIMED, "day " + day + " was claimed");

			ArrayList gifts = GiftList(day);
			player.starterDaysClaimed.Add(day);
			Hashtable reply = new Hashtable();
			reply["op_type"] = request.opType;
			reply["day"] = day;
			reply["items"] = Rewards.Grant(player, gifts);
			Rewards.AddBalances(reply, player);
			return reply;
		}

		/// <summary>The player's day of the bonus: 1 on the creation day (Pacific), at most Days + 1 (over).</summary>
		internal static int CurrentDay(ServerPlayer player)
		{
			int days = (Pacific(DateTime.UtcNow).Date - Pacific(player.createTime).Date).Days;
			return Math.Max(1, Math.Min(Days + 1, days + 1));
		}

		/// <summary>The Pacific standard time (UTC-8) wall clock of a UTC time.</summary>
		internal static DateTime Pacific(DateTime utc)
		{
			return utc.AddHours(-8);
		}

		/// <summary>A Pacific wall clock time as whole Unix seconds, as the game's time fields are.</summary>
		internal static long UnixSeconds(DateTime wallClock)
		{
			return (long)Math.Floor((wallClock.AddHours(8) - new DateTime(1970, 1, 1)).TotalSeconds);
		}

		private static Hashtable Day(int day)
		{
			Hashtable days = ServerData.Load(DataFile)["days"] as Hashtable;
			if (days == null) throw new InvalidOperationException(DataFile + " has no days");
			Hashtable entry = days[day.ToString(CultureInfo.InvariantCulture)] as Hashtable;
			if (entry == null) throw new InvalidOperationException(DataFile + " has no day " + day);
			return entry;
		}

		private static string ResourceId(int day)
		{
			string id = Day(day)["resourceId"] as string;
			if (string.IsNullOrEmpty(id)) throw new InvalidOperationException(DataFile + ": day " + day + " has no resourceId");
			return id;
		}

		// The day's gifts as fresh {prop_id, count} entries.
		private static ArrayList GiftList(int day)
		{
			ArrayList gifts = Rewards.Parse(Day(day)["gift_list"]);
			if (gifts == null || gifts.Count == 0) throw new InvalidOperationException(DataFile + ": bad gift_list of day " + day);
			return gifts;
		}
	}
}
