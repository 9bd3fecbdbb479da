// Stand-in for the game's custom game server op "state" of messageType "firstpay": the first-pay
// event (stubs/Telbeto/Data/first_pay.json), which for each player runs some days from the
// player's creation until the player's first verified app-store purchase (IapOps).
using System;
using System.Collections;
using zenmetor.Telbeto.Server;

namespace zenmetor.Telbeto.Ops
{
	public class FirstPayOps : CgsOps
	{
		private const string DataFile = "first_pay.json";

		public override void Register()
		{
			GameServer.RegisterOp("firstpay", "state", State);
		}

		private static Hashtable State(CgsRequest request)
		{
			long timeLeft = TimeLeft(request.player);
			Hashtable rewards = new Hashtable();
			foreach (DictionaryEntry e in RewardTable()) rewards[e.Key] = Parse((string)e.Key, e.Value);

			Hashtable reply = new Hashtable();
			reply["op_type"] = request.opType;
			reply["event_id"] = EventId();
			reply["active"] = timeLeft > 0;
			reply["time_left"] = timeLeft;
			reply["rewards"] = rewards;
			return reply;
		}

		/// <summary>Whole seconds left of the player's event (rounded up); 0 once it is over or the player has paid.</summary>
		internal static long TimeLeft(ServerPlayer player)
		{
			if (player.iapOrders.Count > 0) return 0;
			object days = ServerData.Load(DataFile)["duration_days"];
			if (!(days is double) || (double)days < 0) throw new InvalidOperationException(DataFile + ": bad duration_days");
			TimeSpan left = player.createTime.AddDays((double)days) - DateTime.UtcNow;
			return left > TimeSpan.Zero ? (long)Math.Ceiling(left.TotalSeconds) : 0;
		}

		/// <summary>The iap id's rewards of the event as fresh {prop_id, count} entries (empty when it has none).</summary>
		internal static ArrayList RewardsOf(string iapId)
		{
			object list = iapId == null ? null : RewardTable()[iapId];
			return list == null ? new ArrayList() : Parse(iapId, list);
		}

		private static string EventId()
		{
			string id = ServerData.Load(DataFile)["event_id"] as string;
			if (string.IsNullOrEmpty(id)) throw new InvalidOperationException(DataFile + " has no event_id");
			return id;
		}

		private static Hashtable RewardTable()
		{
			Hashtable rewards = ServerData.Load(DataFile)["rewards"] as Hashtable;
			if (rewards == null) throw new InvalidOperationException(DataFile + " has no rewards");
			return rewards;
		}

		private static ArrayList Parse(string iapId, object list)
		{
			ArrayList parsed = Rewards.Parse(list);
			if (parsed == null) throw new InvalidOperationException(DataFile + ": bad rewards of " + iapId);
			return parsed;
		}
	}
}
