// Stand-in for the game's custom game server ops of messageType "soulstore": each player's soul
// store, 6 slots drawn in turn from the pool of stubs/Telbeto/Data/soulstore.json (the same draw
// for the same number of refreshes), refreshed for hc and bought with soul shards or hc.
using System;
using System.Collections;
using System.Collections.Generic;
using zenmetor.Telbeto.Server;

namespace zenmetor.Telbeto.Ops
{
	public class SoulStoreOps : CgsOps
	{
		public const int ERROR_NOT_ENOUGH_CURRENCY = 148;
		public const int ERROR_BAD_INDEX = 151;
		public const int ERROR_SOLD = 152;
		public const int ERROR_DISCOUNT_MISMATCH = 153;

		public const int Slots = 6;
		private const string DataFile = "soulstore.json";

		public override void Register()
		{
			GameServer.RegisterOp("soulstore", "list", List);
			GameServer.RegisterOp("soulstore", "buy", Buy);
		}

		/// <summary>The current slots; with "refresh" true, a new set for the next refresh's hc.</summary>
		private static Hashtable List(CgsRequest request)
		{
			ServerPlayer player = request.player;
			object refresh = request.payload["refresh"];
			if ((refresh is bool && (bool)refresh) || (refresh is double && (double)refresh != 0))
			{
				int price = RefreshHc(player);
				if (player.hc < price) throw new CgsError(ERROR_NOT_ENOUGH_CURRENCY, "not enough hc");
				player.AddCurrency(ServerPlayer.HC, -price);
				DateTime today = DateTime.UtcNow.Date;
				if (player.soulStoreRefreshDay != today) player.soulStoreRefreshesToday = 0;
				player.soulStoreRefreshDay = today;
				player.soulStoreRefreshesToday++;
				player.soulStoreRefreshes++;
				player.soulStore = Draw(player.soulStoreRefreshes);
			}
			return Reply(request);
		}

		/// <summary>
		/// Buys slot "index" (from 1) at its discount price when it has one, which the "discount"
		/// flag (1|0) must agree with, in its currency.
		/// </summary>
		private static Hashtable Buy(CgsRequest request)
		{
			ServerPlayer player = request.player;
			int index = request.GetInt("index", ERROR_BAD_INDEX);
			if (index < 1 || index > Slots) throw new CgsError(ERROR_BAD_INDEX, "no slot " + index);
			ServerSoulSlot slot = Current(player)[index - 1];
			if (slot.sold) throw new CgsError(ERROR_SOLD, "slot " + index + " is sold");
			if (DiscountFlag(request) != slot.discount > 0) throw new CgsError(ERROR_DISCOUNT_MISMATCH, "the discount flag does not match slot " + index);
			string currency = slot.currencyType == ServerSoulSlot.HC ? ServerPlayer.HC : ServerPlayer.SOUL;
			int price = slot.discount > 0 ? slot.discount : slot.price;
			if (player.GetCurrency(currency) < price) throw new CgsError(ERROR_NOT_ENOUGH_CURRENCY, "not enough " + currency);

			player.AddCurrency(currency, -price);
			slot.sold = true;
			ArrayList granted = Rewards.Grant(player, new ArrayList { Rewards.Entry(slot.itemId, slot.count) });
			Hashtable reply = Reply(request);
			reply["items_granted"] = granted;
			return reply;
		}

		// {"items": the slots, "refresh_hc", balances}.
		private static Hashtable Reply(CgsRequest request)
		{
			ArrayList items = new ArrayList();
			foreach (ServerSoulSlot slot in Current(request.player))
			{
				Hashtable item = new Hashtable();
				item["item_id"] = slot.itemId;
				item["count"] = slot.count;
				item["currency_type"] = slot.currencyType;
				item["price"] = slot.price;
				item["discount"] = slot.discount;
				item["sold"] = slot.sold;
				items.Add(item);
			}
			Hashtable reply = new Hashtable();
			reply["op_type"] = request.opType;
			reply["items"] = items;
			reply["refresh_hc"] = RefreshHc(request.player);
			Rewards.AddBalances(reply, request.player);
			return reply;
		}

		// The player's slots, drawn for the refreshes so far when the player has none yet.
		private static List<ServerSoulSlot> Current(ServerPlayer player)
		{
			if (player.soulStore == null) player.soulStore = Draw(player.soulStoreRefreshes);
			return player.soulStore;
		}

		// The next refresh's hc: the first of the day's price plus a step for each refresh made today.
		private static int RefreshHc(ServerPlayer player)
		{
			int today = player.soulStoreRefreshDay == DateTime.UtcNow.Date ? player.soulStoreRefreshesToday : 0;
			return Whole(ServerData.Load(DataFile), "refresh_hc_first") + today * Whole(ServerData.Load(DataFile), "refresh_hc_step");
		}

		// The payload's "discount": true or 1 says the client shows the discount price, false or 0 not.
		private static bool DiscountFlag(CgsRequest request)
		{
			object flag = request.payload["discount"];
			if (flag is bool) return (bool)flag;
			int value = request.GetInt("discount", ERROR_DISCOUNT_MISMATCH);
			if (value != 0 && value != 1) throw new CgsError(ERROR_DISCOUNT_MISMATCH, "discount is not 1 or 0");
			return value == 1;
		}

		// Set n: the 6 pool entries from entry 6n on, going round the pool.
		private static List<ServerSoulSlot> Draw(int n)
		{
			ArrayList pool = ServerData.Load(DataFile)["pool"] as ArrayList;
			if (pool == null || pool.Count == 0) throw new InvalidOperationException(DataFile + " has no pool");
			List<ServerSoulSlot> slots = new List<ServerSoulSlot>();
			for (int i = 0; i < Slots; i++)
			{
				Hashtable entry = pool[(int)(((long)n * Slots + i) % pool.Count)] as Hashtable;
				ServerSoulSlot slot = new ServerSoulSlot();
				slot.itemId = entry == null ? null : entry["item_id"] as string;
				if (string.IsNullOrEmpty(slot.itemId)) throw new InvalidOperationException(DataFile + ": bad pool entry");
				slot.count = Whole(entry, "count");
				slot.currencyType = Whole(entry, "currency_type");
				slot.price = Whole(entry, "price");
				slot.discount = Whole(entry, "discount");
				if (slot.count < 1 || (slot.currencyType != ServerSoulSlot.SOUL && slot.currencyType != ServerSoulSlot.HC)) throw new InvalidOperationException(DataFile + ": bad pool entry " + slot.itemId);
				slots.Add(slot);
			}
			return slots;
		}

		private static int Whole(Hashtable data, string key)
		{
			double value = data[key] is double ? (double)data[key] : -1;
			if (value < 0 || value > int.MaxValue || value != Math.Floor(value)) throw new InvalidOperationException(DataFile + ": bad " + key);
			return (int)value;
		}
	}
}
