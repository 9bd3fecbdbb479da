// Stand-in for the game's custom game server ops "buy", "buy_items" and "do_tutorial" of messageType
// "store": a store row (stubs/Telbeto/Data/store.json) bought with hc or sc, several rows bought at
// once by units, and the store tutorial's free purchase, once per player.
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
			GameServer.RegisterOp("store", "buy_items", BuyItems);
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

		/// <summary>
		/// Buys "amounts"[i] units of each row of "ids" in one purchase, each unit at its row's price
		/// (as Buy), all or none. The hc total takes the discount in force on the buying screen
		/// ("ui_type"), as the game's Resources/StoreDiscountDataList gives it: (int)(total × discount),
		/// 1 at least.
		/// </summary>
		private static Hashtable BuyItems(CgsRequest request)
		{
			ArrayList ids = request.payload["ids"] as ArrayList;
			ArrayList amounts = request.payload["amounts"] as ArrayList;
			if (ids == null || amounts == null || ids.Count == 0 || ids.Count != amounts.Count) throw new CgsError(ERROR_UNKNOWN_ROW, "ids and amounts do not match");
			int hcTotal = 0, scTotal = 0;
			ArrayList contents = new ArrayList();
			for (int i = 0; i < ids.Count; ++i)
			{
				string id = ids[i] as string;
				Hashtable row = Find(id);
				if (row == null) throw new CgsError(ERROR_UNKNOWN_ROW, "unknown store row " + id);
				double units = amounts[i] is double ? (double)amounts[i] : 0;
				if (units < 1 || units > 1000 || units != Math.Floor(units)) throw new CgsError(ERROR_UNKNOWN_ROW, "bad amount of " + id);
				int hc = Whole(row, "hc", id);
				int price = Whole(row, hc > 0 ? "discount_hc" : "discount_sc", id);
				if (price <= 0) price = hc > 0 ? hc : Whole(row, "sc", id);
				if (hc > 0) hcTotal += price * (int)units;
				else scTotal += price * (int)units;
				foreach (Hashtable entry in Contents(row, id))
				{
					contents.Add(Rewards.Entry((string)entry["prop_id"], (int)entry["count"] * (int)units));
				}
			}
			double discount = Discount(request.GetString("ui_type"));
			if (hcTotal > 0 && discount < 1) hcTotal = Math.Max(1, (int)(hcTotal * discount));
			if (request.player.hc < hcTotal) throw new CgsError(ERROR_NOT_ENOUGH_CURRENCY, "not enough hc");
			if (request.player.sc < scTotal) throw new CgsError(ERROR_NOT_ENOUGH_CURRENCY, "not enough sc");

			if (hcTotal > 0) request.player.AddCurrency(ServerPlayer.HC, -hcTotal);
			if (scTotal > 0) request.player.AddCurrency(ServerPlayer.SC, -scTotal);
			return Reply(request, Rewards.Grant(request.player, contents));
		}

		// The discount (a factor of the price) of the first entry of the game's store discounts for the
		// screen whose Pacific-time window holds now; 1 when none does.
		private static double Discount(string uiType)
		{
			Hashtable data = GameFiles.Load("StoreDiscountDataList");
			if (data == null || string.IsNullOrEmpty(uiType)) return 1;
			foreach (Hashtable entry in (ArrayList)data["_dataList"])
			{
				if (entry["ui_type"] as string == uiType && GameFiles.InWindow(entry["start_time"] as string, entry["end_time"] as string)) return GameFiles.ToDouble(entry["discount"]);
			}
			return 1;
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
