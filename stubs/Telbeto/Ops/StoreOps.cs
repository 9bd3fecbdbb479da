// Stand-in for the game's custom game server ops "buy" and "do_tutorial" of messageType "store": a
// store row (stubs/Telbeto/Data/store.json) bought with hc or sc, and the store tutorial's free
// purchase, once per player.
using System;
using System.Collections;
using zenmetor.Telbeto.Server;

namespace zenmetor.Telbeto.Ops
{
	public class StoreOps : CgsOps
	{
		public const int ERROR_UNKNOWN_ROW = 124;
		public const int ERROR_TUTORIAL_DONE = 131;
		public const int ERROR_NOT_ENOUGH_CURRENCY = 148;

		private const string DataFile = "store.json";

		public override void Register()
		{
			GameServer.RegisterOp("store", "buy", Buy);
			GameServer.RegisterOp("store", "do_tutorial", DoTutorial);
		}

		/// <summary>
		/// Charges the row's price (its discount price when above 0) in hc when the row has an hc
		/// price, else in sc, and gives count of its item_id.
		/// </summary>
		private static Hashtable Buy(CgsRequest request)
		{
			string id = request.GetString("id");
			Hashtable row = Find(id);
			if (row == null) throw new CgsError(ERROR_UNKNOWN_ROW, "unknown store row " + id);
			int hc = Whole(row, "hc", id);
			string currency = hc > 0 ? ServerPlayer.HC : ServerPlayer.SC;
			int price = Whole(row, hc > 0 ? "discount_hc" : "discount_sc", id);
			if (price <= 0) price = hc > 0 ? hc : Whole(row, "sc", id);
			ArrayList contents = Contents(row, id);
			if (request.player.GetCurrency(currency) < price) throw new CgsError(ERROR_NOT_ENOUGH_CURRENCY, "not enough " + currency);

			request.player.AddCurrency(currency, -price);
			Hashtable reply = Reply(request, Rewards.Grant(request.player, contents));
			reply["id"] = id;
			return reply;
		}

		private static Hashtable DoTutorial(CgsRequest request)
		{
			Hashtable tutorial = ServerData.Load(DataFile)["tutorial"] as Hashtable;
			if (tutorial == null) throw new InvalidOperationException(DataFile + " has no tutorial");
			ArrayList contents = Contents(tutorial, "tutorial");
			if (request.player.storeTutorialDone) throw new CgsError(ERROR_TUTORIAL_DONE, "the store tutorial's purchase was made");

			request.player.storeTutorialDone = true;
			return Reply(request, Rewards.Grant(request.player, contents));
		}

		private static Hashtable Reply(CgsRequest request, ArrayList items)
		{
			Hashtable reply = new Hashtable();
			reply["op_type"] = request.opType;
			Rewards.AddBalances(reply, request.player);
			reply["items"] = items;
			return reply;
		}

		// The row's item_id and count as a reward list.
		private static ArrayList Contents(Hashtable row, string id)
		{
			Hashtable entry = new Hashtable();
			entry["prop_id"] = row["item_id"];
			entry["count"] = row["count"];
			ArrayList contents = Rewards.Parse(new ArrayList { entry });
			if (contents == null) throw new InvalidOperationException(DataFile + ": bad item in " + id);
			return contents;
		}

		// The row's whole price of that key (0 when the row has none).
		private static int Whole(Hashtable row, string key, string id)
		{
			if (row[key] == null) return 0;
			double value = row[key] is double ? (double)row[key] : -1;
			if (value < 0 || value > int.MaxValue || value != Math.Floor(value)) throw new InvalidOperationException(DataFile + ": bad " + key + " in " + id);
			return (int)value;
		}

		// The row of that id in the data, or null.
		private static Hashtable Find(string id)
		{
			ArrayList rows = ServerData.Load(DataFile)["rows"] as ArrayList;
			if (rows == null) throw new InvalidOperationException(DataFile + " has no rows");
			foreach (object r in rows)
			{
				Hashtable row = r as Hashtable;
				if (row != null && id != null && row["id"] as string == id) return row;
			}
			return null;
		}
	}
}
