// Stand-in for the game's custom game server ops "gacha", "buy_event_gacha" and "gacha_info" of
// messageType "gacha": draws from the gacha group a gacha names, paid in tokens or hc. The gachas
// and their groups come from the game's Resources/GachaItemList.json and GachaGroupList.json, the
// event from GachaEventOps. Each draw picks an entry of the group by weight, leaving out equipment
// of another class than the request's "class"; the draws of a class on a gacha come the same way
// for the same number of draws made before. The player's gacha state (the attribute "gacha_state":
// the first-of-the-day prices used on the Pacific day, and the draws made by class and gacha) and
// the tokens held (the server's item counts) are in every reply.
using System;
using System.Collections;
using System.Collections.Generic;
using Zenmetor.Utils;
using zenmetor.Telbeto.Server;

namespace zenmetor.Telbeto.Ops
{
	public class GachaOps : CgsOps
	{
		public const int ERROR_NOT_ENOUGH_CURRENCY = 148;
		public const int ERROR_UNKNOWN_GACHA = 431;
		public const int ERROR_BAD_COUNT = 432;
		public const int ERROR_BAD_COST_TYPE = 433;
		public const int ERROR_NO_EVENT = 434;

		// The gacha_type of a request: paid in tokens, or in hc.
		public const int TYPE_TOKEN = 2;
		public const int TYPE_HC = 4;
		/// <summary>The most draws of one request, and the bag size that open-all keeps within.</summary>
		public const int MaxDraws = 10;
		public const int MaxInventory = 200;
		/// <summary>The rarity of a gold hit.</summary>
		public const int GoldRarity = 4;

		private const string StateAttribute = "gacha_state";
		private static readonly string[] ClassNames = { "mage", "warrior", "monk" };

		public override void Register()
		{
			GameServer.RegisterOp("gacha", "gacha", Gacha);
			GameServer.RegisterOp("gacha", "buy_event_gacha", BuyEventGacha);
			GameServer.RegisterOp("gacha", "gacha_info", Info);
		}

		/// <summary>
		/// "count" draws (1 or 10, or -1: as many as the tokens pay for, up to 10 and the bag's room)
		/// of "gacha_id", paid as "gacha_type" says: tokens (cost_1 or cost_10 of the token), or hc
		/// (its promotion price in the window, else its first-of-the-day price once a Pacific day, else
		/// its price). A weight event on the gacha makes its items come more often.
		/// </summary>
		private static Hashtable Gacha(CgsRequest request)
		{
			ServerPlayer player = request.player;
			Hashtable gacha = FindGacha(request);
			int count = request.GetInt("count", ERROR_BAD_COUNT);
			int type = request.GetInt("gacha_type", ERROR_BAD_COST_TYPE);
			Hashtable state = LoadState(player);
			if (type == TYPE_TOKEN)
			{
				string token = Text(gacha, count == MaxDraws ? "_cost_10_itemId" : "_cost_1_itemId");
				int perDraw = GameFiles.ToInt(gacha["_cost_1_itemCount"]);
				int price;
				if (count == -1)
				{
					if (perDraw <= 0) throw new CgsError(ERROR_BAD_COST_TYPE, "the gacha takes no tokens");
					count = Math.Min(MaxDraws, Math.Min(Tokens(player, token) / perDraw, BagRoom(player)));
					if (count < 1) throw new CgsError(ERROR_NOT_ENOUGH_CURRENCY, "not enough " + token);
					price = count * perDraw;
				}
				else
				{
					price = GameFiles.ToInt(gacha[count == MaxDraws ? "_cost_10_itemCount" : "_cost_1_itemCount"]);
					if (count != 1 && count != MaxDraws) throw new CgsError(ERROR_BAD_COUNT, "count is not 1, 10 or -1");
					if (price <= 0) throw new CgsError(ERROR_BAD_COST_TYPE, "the gacha takes no tokens for " + count);
				}
				if (Tokens(player, token) < price) throw new CgsError(ERROR_NOT_ENOUGH_CURRENCY, "not enough " + token);
				player.AddItem(token, -price);
			}
			else if (type == TYPE_HC)
			{
				if (count != 1 && count != MaxDraws) throw new CgsError(ERROR_BAD_COUNT, "count is not 1 or 10");
				string key = Text(gacha, "_cost_10_itemId") + "_" + count;
				ArrayList used = (ArrayList)state["discount"];
				int price = HcPrice(gacha, count, !used.Contains(key));
				if (price <= 0) throw new CgsError(ERROR_BAD_COST_TYPE, "the gacha takes no hc for " + count);
				if (player.hc < price) throw new CgsError(ERROR_NOT_ENOUGH_CURRENCY, "not enough hc");
				player.AddCurrency(ServerPlayer.HC, -price);
				if (!used.Contains(key)) used.Add(key);
			}
			else
			{
				throw new CgsError(ERROR_BAD_COST_TYPE, "gacha_type is not 2 (tokens) or 4 (hc)");
			}
			Hashtable weightEvent = EventData(Text(gacha, "_id"), "weight");
			return Draw(request, state, gacha, count, weightEvent, null);
		}

		/// <summary>
		/// The running event's offer on "gacha_id" ("event_id" must be the running event's): a reward
		/// event's buy_count draws with free_count more, or a hit event's number draws with one of its
		/// rarity or better. The buy is paid in tokens (cost_1 a draw) when the tokens held reach the
		/// draws bought, else in hc (cost_1_hc a draw).
		/// </summary>
		private static Hashtable BuyEventGacha(CgsRequest request)
		{
			ServerPlayer player = request.player;
			Hashtable gacha = FindGacha(request);
			Hashtable running = GachaEventOps.Running();
			if (running == null || running["event_id"] as string != request.GetString("event_id")) throw new CgsError(ERROR_NO_EVENT, "the event is not running");
			string eventType = running["event_type"] as string;
			Hashtable offer = EventData(Text(gacha, "_id"), eventType);
			if (offer == null || (eventType != "reward" && eventType != "hit")) throw new CgsError(ERROR_NO_EVENT, "the event has no offer on the gacha");
			int bought = GameFiles.ToInt(offer[eventType == "reward" ? "buy_count" : "number"]);
			string token = Text(gacha, "_cost_1_itemId");
			if (Tokens(player, token) >= bought)
			{
				int price = GameFiles.ToInt(gacha["_cost_1_itemCount"]) * bought;
				if (Tokens(player, token) < price) throw new CgsError(ERROR_NOT_ENOUGH_CURRENCY, "not enough " + token);
				player.AddItem(token, -price);
			}
			else
			{
				int price = GameFiles.ToInt(gacha["_cost_1_hc"]) * bought;
				if (price <= 0) throw new CgsError(ERROR_BAD_COST_TYPE, "the gacha takes no hc");
				if (player.hc < price) throw new CgsError(ERROR_NOT_ENOUGH_CURRENCY, "not enough hc");
				player.AddCurrency(ServerPlayer.HC, -price);
			}
			int draws = eventType == "reward" ? bought + GameFiles.ToInt(offer["free_count"]) : bought;
			return Draw(request, LoadState(player), gacha, draws, null, eventType == "hit" ? offer : null);
		}

		/// <summary>The player's gacha state and tokens, with no draw.</summary>
		private static Hashtable Info(CgsRequest request)
		{
			Hashtable reply = new Hashtable();
			reply["op_type"] = request.opType;
			Hashtable state = LoadState(request.player);
			SaveState(request.player, state);
			AddState(reply, request.player, state);
			return reply;
		}

		// Draws and grants them: {"items": the item draws as {"prop_id", "count"}, "result": every
		// draw in order (soft currency as "money"), "is_gold_hit" when one is of gold rarity,
		// "current_times": the class's draws on the gacha so far, the state, the tokens, balances}.
		private static Hashtable Draw(CgsRequest request, Hashtable state, Hashtable gacha, int count, Hashtable weightEvent, Hashtable hitEvent)
		{
			ServerPlayer player = request.player;
			int playerClass = request.GetInt("class", ERROR_BAD_COUNT);
			if (playerClass < 0 || playerClass >= ClassNames.Length) throw new CgsError(ERROR_BAD_COUNT, "no class " + playerClass);
			Hashtable times = (Hashtable)state[ClassNames[playerClass]];
			string gachaId = Text(gacha, "_id");
			int before = GameFiles.ToInt(times[gachaId]);
			List<KeyValuePair<Hashtable, double>> loot = Loot(gacha, playerClass, weightEvent);
			Random random = new Random(unchecked(before * 7919 + StableHash(gachaId)) & 0x7fffffff);
			List<Hashtable> drawn = new List<Hashtable>();
			for (int i = 0; i < count; ++i)
			{
				drawn.Add(Pick(loot, random));
			}
			if (hitEvent != null)
			{
				int color = GameFiles.ToInt(hitEvent["color"]);
				if (!drawn.Exists(entry => Rarity(entry) >= color))
				{
					List<KeyValuePair<Hashtable, double>> rare = loot.FindAll(entry => Rarity(entry.Key) >= color);
					if (rare.Count > 0) drawn[drawn.Count - 1] = Pick(rare, random);
				}
			}
			times[gachaId] = before + count;

			ArrayList result = new ArrayList();
			bool goldHit = false;
			foreach (Hashtable entry in drawn)
			{
				result.Add(Rewards.Entry(Text(entry, "_itemId"), Math.Max(1, GameFiles.ToInt(entry["_count"]))));
				goldHit |= Rarity(entry) >= GoldRarity;
			}
			ArrayList items = Rewards.Grant(player, result);
			SaveState(player, state);

			Hashtable reply = new Hashtable();
			reply["op_type"] = request.opType;
			reply["items"] = items;
			reply["result"] = result;
			if (goldHit) reply["is_gold_hit"] = 1;
			reply["current_times"] = before + count;
			AddState(reply, player, state);
			Rewards.AddBalances(reply, player);
			return reply;
		}

		// The group's entries the class can get, with their weights (times a weight event's factors).
		private static List<KeyValuePair<Hashtable, double>> Loot(Hashtable gacha, int playerClass, Hashtable weightEvent)
		{
			Hashtable group = GameFiles.Row("GachaGroupList", "_id", Text(gacha, "_chase_group"));
			if (group == null) throw new InvalidOperationException("GachaGroupList has no group " + gacha["_chase_group"]);
			List<KeyValuePair<Hashtable, double>> loot = new List<KeyValuePair<Hashtable, double>>();
			foreach (Hashtable entry in (ArrayList)group["_lootList"])
			{
				Hashtable item = GameFiles.Item(Text(entry, "_itemId"));
				double weight = entry["_weight"] == null ? 1 : GameFiles.ToDouble(entry["_weight"]);
				if (item == null || weight <= 0) continue;
				bool equipment = item["_type"] as string == "EQUIPMENT";
				int itemClass = GameFiles.ToInt(item["_class"]);
				if (equipment && itemClass != playerClass) continue;
				if (weightEvent != null)
				{
					int eventClass = GameFiles.ToInt(weightEvent["class"]);
					if (eventClass == 9 || (equipment && itemClass == eventClass))
					{
						if (GameFiles.ToInt(item["_rareLevel"]) == GameFiles.ToInt(weightEvent["color"])) weight *= GameFiles.ToDouble(weightEvent["color_factor"]);
						if ((item["_part"] as string ?? "none") == weightEvent["part"] as string) weight *= GameFiles.ToDouble(weightEvent["part_factor"]);
					}
				}
				loot.Add(new KeyValuePair<Hashtable, double>(entry, weight));
			}
			if (loot.Count == 0) throw new InvalidOperationException("group " + gacha["_chase_group"] + " has nothing for class " + playerClass);
			return loot;
		}

		private static Hashtable Pick(List<KeyValuePair<Hashtable, double>> loot, Random random)
		{
			double total = 0;
			foreach (KeyValuePair<Hashtable, double> entry in loot) total += entry.Value;
			double at = random.NextDouble() * total;
			foreach (KeyValuePair<Hashtable, double> entry in loot)
			{
				at -= entry.Value;
				if (at < 0) return entry.Key;
			}
			return loot[loot.Count - 1].Key;
		}

		private static int Rarity(Hashtable entry)
		{
			return GameFiles.ToInt(GameFiles.Item(Text(entry, "_itemId"))["_rareLevel"]);
		}

		// The hc price of count draws: the promotion's in its window, else the first-of-the-day one
		// while unused today, else the full one.
		private static int HcPrice(Hashtable gacha, int count, bool firstToday)
		{
			string n = count == 1 ? "1" : "10";
			if (GameFiles.InWindow(gacha["_promotionStartTime"] as string, gacha["_promotionEndTime"] as string)) return GameFiles.ToInt(gacha["_cost_" + n + "_hc_discount"]);
			int first = GameFiles.ToInt(gacha["_1st_cost_" + n + "_hc"]);
			if (firstToday && first > 0) return first;
			return GameFiles.ToInt(gacha["_cost_" + n + "_hc"]);
		}

		// What the running event of that type does to the gacha, or null.
		private static Hashtable EventData(string gachaId, string eventType)
		{
			Hashtable running = GachaEventOps.Running();
			if (running == null || running["event_type"] as string != eventType || !(running["gachas"] is ArrayList)) return null;
			foreach (Hashtable entry in (ArrayList)running["gachas"])
			{
				if (entry["gacha_id"] as string == gachaId) return entry;
			}
			return null;
		}

		private static Hashtable FindGacha(CgsRequest request)
		{
			string id = request.GetString("gacha_id");
			Hashtable gacha = GameFiles.Row("GachaItemList", "_id", id);
			if (gacha == null) throw new CgsError(ERROR_UNKNOWN_GACHA, "unknown gacha " + id);
			return gacha;
		}

		private static int Tokens(ServerPlayer player, string token)
		{
			int count;
			return token != null && player.items.TryGetValue(token, out count) ? count : 0;
		}

		// The room left in the bag, by the server's copy of the inventory (all of it when there is none).
		private static int BagRoom(ServerPlayer player)
		{
			string text = GameServer.GetAttribute(player.id, InventoryRecord.Attribute);
			Hashtable record = text == null ? null : EW3Json.jsonDecode(text) as Hashtable;
			ArrayList items = record == null ? null : record["items"] as ArrayList;
			return MaxInventory - (items == null ? 0 : items.Count);
		}

		// {"day": the Pacific day, "discount": ["(token)_(count)" of the first-of-the-day prices used
		// that day], "mage"/"warrior"/"monk": {gacha id: draws made}}; a new day clears the discounts.
		private static Hashtable LoadState(ServerPlayer player)
		{
			string text = GameServer.GetAttribute(player.id, StateAttribute);
			Hashtable state = text == null ? null : EW3Json.jsonDecode(text) as Hashtable;
			if (state == null) state = new Hashtable();
			string today = GameFiles.PstNow.ToString("yyyy-MM-dd");
			if (state["day"] as string != today || !(state["discount"] is ArrayList))
			{
				state["day"] = today;
				state["discount"] = new ArrayList();
			}
			foreach (string name in ClassNames)
			{
				if (!(state[name] is Hashtable)) state[name] = new Hashtable();
			}
			return state;
		}

		private static void SaveState(ServerPlayer player, Hashtable state)
		{
			GameServer.SetAttribute(player.id, StateAttribute, EW3Json.jsonEncode(state));
		}

		// "gacha_info": the discounts used and the draws by class, and "tokens": the tokens of the gachas held.
		private static void AddState(Hashtable reply, ServerPlayer player, Hashtable state)
		{
			Hashtable info = new Hashtable();
			info["discount"] = state["discount"];
			foreach (string name in ClassNames) info[name] = state[name];
			reply["gacha_info"] = info;
			Hashtable tokens = new Hashtable();
			foreach (Hashtable gacha in (ArrayList)GameFiles.Load("GachaItemList")["_dataList"])
			{
				foreach (string key in new[] { "_cost_1_itemId", "_cost_10_itemId" })
				{
					string token = gacha[key] as string;
					if (!string.IsNullOrEmpty(token)) tokens[token] = Tokens(player, token);
				}
			}
			reply["tokens"] = tokens;
		}

		private static string Text(Hashtable row, string key)
		{
			return row[key] as string;
		}

		// A hash of the text that is the same in every run.
		private static int StableHash(string text)
		{
			int hash = 17;
			foreach (char c in text) hash = unchecked(hash * 31 + c);
			return hash & 0x7fffffff;
		}
	}
}
