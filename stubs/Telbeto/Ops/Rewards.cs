// Stand-in for the game server's reward handling, shared by the ops that give things (gift mails,
// gift packs, stores, first pay): a list of {"prop_id", "count"}; "money" is sc, "hard_currency" is
// hc, "soul_shard" is soul, the rest items.
using System;
using System.Collections;
using zenmetor.Telbeto.Server;

namespace zenmetor.Telbeto.Ops
{
	internal static class Rewards
	{
		public const string Money = "money";
		public const string HardCurrency = "hard_currency";
		public const string SoulShard = "soul_shard";

		/// <summary>
		/// The list as fresh {"prop_id": text, "count": int} entries, or null unless it is a list of
		/// entries with a prop_id and a whole count above 0.
		/// </summary>
		public static ArrayList Parse(object list)
		{
			ArrayList entries = list as ArrayList;
			if (entries == null) return null;
			ArrayList parsed = new ArrayList();
			foreach (object e in entries)
			{
				Hashtable entry = e as Hashtable;
				if (entry == null) return null;
				string propId = entry["prop_id"] as string;
				if (string.IsNullOrEmpty(propId) || !(entry["count"] is double)) return null;
				double count = (double)entry["count"];
				if (count < 1 || count > int.MaxValue || count != Math.Floor(count)) return null;
				parsed.Add(Entry(propId, (int)count));
			}
			return parsed;
		}

		public static Hashtable Entry(string propId, int count)
		{
			Hashtable entry = new Hashtable();
			entry["prop_id"] = propId;
			entry["count"] = count;
			return entry;
		}

		/// <summary>Gives the player the parsed entries; returns the items given (currencies are not listed).</summary>
		public static ArrayList Grant(ServerPlayer player, ArrayList parsed)
		{
			ArrayList items = new ArrayList();
			foreach (Hashtable entry in parsed)
			{
				string propId = (string)entry["prop_id"];
				int count = (int)entry["count"];
				if (propId == Money) player.AddCurrency(ServerPlayer.SC, count);
				else if (propId == HardCurrency) player.AddCurrency(ServerPlayer.HC, count);
				else if (propId == SoulShard) player.AddCurrency(ServerPlayer.SOUL, count);
				else
				{
					player.AddItem(propId, count);
					items.Add(Entry(propId, count));
				}
			}
			return items;
		}

		/// <summary>The reply's balances: "sc_current", "hc_current" and "soul_current".</summary>
		public static void AddBalances(Hashtable reply, ServerPlayer player)
		{
			reply["sc_current"] = player.sc;
			reply["hc_current"] = player.hc;
			reply["soul_current"] = player.soul;
		}
	}
}
