// Stand-in for the game's custom game server ops "do_fusion" and "do_tutorial" of messageType
// "fusion": feeding materials to an item raises its fusion XP and level, for sc. Items are named by
// their place in the server's copy of the player's inventory, the player attribute "inventory"
// ({"class", "items": [{"prop_id", "count", "fusion_level", "fusion_xp", "evolution_level",
// "equipped", ...}]}), which the game writes (InventoryRecord). The XP and prices come from the
// game's own data files (Resources/FusionDataList.json, ItemDataList.json, UpgradeConfigData.json),
// so the server counts as the game's fusion screen shows.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using Zenmetor.Utils;
using zenmetor.Telbeto.Server;

namespace zenmetor.Telbeto.Ops
{
	public class FusionOps : CgsOps
	{
		public const int ERROR_NOT_ENOUGH_CURRENCY = 148;
		public const int ERROR_NO_INVENTORY = 401;
		public const int ERROR_BAD_ITEM = 402;
		public const int ERROR_BAD_MATERIALS = 403;
		public const int ERROR_TUTORIAL_DONE = 404;

		public const string InventoryAttribute = "inventory";
		public const string TutorialAttribute = "fusion_tutorial_done";
		public const int MaxMaterials = 6;

		private static Dictionary<string, Hashtable> _gameData = new Dictionary<string, Hashtable>();

		public override void Register()
		{
			GameServer.RegisterOp("fusion", "do_fusion", DoFusion);
			GameServer.RegisterOp("fusion", "do_tutorial", DoTutorial);
		}

		/// <summary>
		/// Feeds the items at "MaterialItemPosList" (1 to 6 places, each once, not the target nor worn) to
		/// the item at "FusionItemPos". Each material gives round(its level's output_xp × its default XP);
		/// the sum costs (int)(sum × the target level's need_sc × its part's factor) sc. One of each
		/// material leaves the inventory (and the server's item count, where it keeps one). A
		/// "vp_action" scores nothing: this server runs no tournaments.
		/// </summary>
		private static Hashtable DoFusion(CgsRequest request)
		{
			Hashtable record = Inventory(request.player);
			ArrayList items = (ArrayList)record["items"];
			int targetPos = request.GetInt("FusionItemPos", ERROR_BAD_ITEM);
			Hashtable target = Target(items, targetPos);
			List<int> materialPos = Materials(request, items, targetPos);
			int xp = 0;
			foreach (int pos in materialPos)
			{
				Hashtable material = (Hashtable)items[pos];
				xp += Convert.ToInt32((float)ToDouble(Level(material)["_outputXp"]) * ToInt(ItemData(material)["_defaultXp"]));
			}
			int sc = (int)((float)(xp * ToInt(Level(target)["_needSc"])) * FusionFactor((string)ItemData(target)["_part"]));
			if (request.player.sc < sc) throw new CgsError(ERROR_NOT_ENOUGH_CURRENCY, "not enough sc");

			request.player.AddCurrency(ServerPlayer.SC, -sc);
			AddXp(target, xp);
			materialPos.Sort();
			materialPos.Reverse();
			foreach (int pos in materialPos)
			{
				Hashtable material = (Hashtable)items[pos];
				string itemId = (string)material["prop_id"];
				int count;
				if (request.player.items.TryGetValue(itemId, out count) && count > 0) request.player.AddItem(itemId, -1);
				int left = ToInt(material["count"] ?? 1.0) - 1;
				if (left > 0) material["count"] = left;
				else items.RemoveAt(pos);
			}
			Save(request.player, record);
			return Reply(request, record, target, items.IndexOf(target), xp);
		}

		/// <summary>The fusion tutorial's free fusion, once per player: the item gains the XP its level still needs.</summary>
		private static Hashtable DoTutorial(CgsRequest request)
		{
			Hashtable record = Inventory(request.player);
			ArrayList items = (ArrayList)record["items"];
			int targetPos = request.GetInt("FusionItemPos", ERROR_BAD_ITEM);
			Hashtable target = Target(items, targetPos);
			if (GameServer.GetAttribute(request.player.id, TutorialAttribute) != null) throw new CgsError(ERROR_TUTORIAL_DONE, "the fusion tutorial's fusion was made");

			int xp = ToInt(Level(target)["_needXp"]) - ToInt(target["fusion_xp"]);
			AddXp(target, xp);
			GameServer.SetAttribute(request.player.id, TutorialAttribute, "1");
			Save(request.player, record);
			return Reply(request, record, target, targetPos, xp);
		}

		// {"op_type", "gs" (the gear score of the worn items, which a fusion of an unworn item leaves as
		// it is), "xp_sum", "items": [the fused item with its "pos"], balances}.
		private static Hashtable Reply(CgsRequest request, Hashtable record, Hashtable target, int pos, int xp)
		{
			Hashtable item = (Hashtable)target.Clone();
			item["pos"] = pos;
			Hashtable reply = new Hashtable();
			reply["op_type"] = request.opType;
			reply["gs"] = InventoryRecord.GearScore(record);
			reply["xp_sum"] = xp;
			reply["items"] = new ArrayList { item };
			Rewards.AddBalances(reply, request.player);
			return reply;
		}

		/// <summary>
		/// Adds the XP level by level: a full level moves the item up while it is below the last
		/// level of its evolution grade; at the last level the XP stops at that level's need.
		/// </summary>
		private static void AddXp(Hashtable item, int xp)
		{
			int fusionXp = ToInt(item["fusion_xp"]) + xp;
			int level = ToInt(item["fusion_level"]);
			int evolution = ToInt(item["evolution_level"]);
			int need = ToInt(Level(evolution, level)["_needXp"]);
			while (fusionXp >= need)
			{
				if (level >= LevelCount(evolution))
				{
					fusionXp = need;
					break;
				}
				fusionXp -= need;
				level++;
				need = ToInt(Level(evolution, level)["_needXp"]);
			}
			item["fusion_xp"] = fusionXp;
			item["fusion_level"] = level;
		}

		// The record of the player's inventory, or CgsError when the game has written none.
		private static Hashtable Inventory(ServerPlayer player)
		{
			string text = GameServer.GetAttribute(player.id, InventoryAttribute);
			Hashtable record = text == null ? null : EW3Json.jsonDecode(text) as Hashtable;
			if (record == null || !(record["items"] is ArrayList)) throw new CgsError(ERROR_NO_INVENTORY, "no inventory on the server");
			return record;
		}

		private static void Save(ServerPlayer player, Hashtable record)
		{
			GameServer.SetAttribute(player.id, InventoryAttribute, EW3Json.jsonEncode(record));
		}

		// The item at the place, which must be equipment below its grade's last fusion level.
		private static Hashtable Target(ArrayList items, int pos)
		{
			if (pos < 0 || pos >= items.Count) throw new CgsError(ERROR_BAD_ITEM, "no item at " + pos);
			Hashtable target = (Hashtable)items[pos];
			Hashtable data = ItemData(target);
			string part = data["_part"] as string;
			if (data["_type"] as string != "EQUIPMENT" || part == "vanity" || part == "pet") throw new CgsError(ERROR_BAD_ITEM, "the item at " + pos + " is no equipment");
			if (ToInt(target["fusion_level"]) >= LevelCount(ToInt(target["evolution_level"]))) throw new CgsError(ERROR_BAD_ITEM, "the item at " + pos + " is at its last fusion level");
			return target;
		}

		// The material places: 1 to 6 places of items, each once, not the target, each giving XP.
		private static List<int> Materials(CgsRequest request, ArrayList items, int targetPos)
		{
			ArrayList list = request.payload["MaterialItemPosList"] as ArrayList;
			if (list == null || list.Count == 0 || list.Count > MaxMaterials) throw new CgsError(ERROR_BAD_MATERIALS, "1 to " + MaxMaterials + " materials");
			List<int> places = new List<int>();
			foreach (object value in list)
			{
				double d = value is double ? (double)value : -1;
				if (d < 0 || d >= items.Count || d != Math.Floor(d)) throw new CgsError(ERROR_BAD_MATERIALS, "no item at " + value);
				int pos = (int)d;
				if (pos == targetPos || places.Contains(pos)) throw new CgsError(ERROR_BAD_MATERIALS, "the material at " + pos + " is the target or named twice");
				if (InventoryRecord.IsWorn((Hashtable)items[pos])) throw new CgsError(ERROR_BAD_MATERIALS, "the item at " + pos + " is worn");
				if (ToInt(ItemData((Hashtable)items[pos])["_defaultXp"]) <= 0) throw new CgsError(ERROR_BAD_MATERIALS, "the item at " + pos + " gives no XP");
				places.Add(pos);
			}
			return places;
		}

		// ---- the game's data ----

		// The item data row of the item, from Resources/ItemDataList.json.
		private static Hashtable ItemData(Hashtable item)
		{
			string id = item["prop_id"] as string;
			foreach (Hashtable row in (ArrayList)GameData("ItemDataList")["_dataList"])
			{
				if (row["_id"] as string == id) return row;
			}
			throw new CgsError(ERROR_BAD_ITEM, "unknown item " + id);
		}

		private static Hashtable Level(Hashtable item)
		{
			return Level(ToInt(item["evolution_level"]), ToInt(item["fusion_level"]));
		}

		// The row of Resources/FusionDataList.json for the evolution grade and fusion level.
		private static Hashtable Level(int evolution, int level)
		{
			foreach (Hashtable row in (ArrayList)GameData("FusionDataList")["_dataList"])
			{
				if (ToInt(row["_evolutionLevel"]) == evolution && ToInt(row["_fusionLevel"]) == level) return row;
			}
			throw new InvalidOperationException("FusionDataList has no level " + level + " of evolution " + evolution);
		}

		// The last fusion level of the evolution grade.
		private static int LevelCount(int evolution)
		{
			int count = 0;
			foreach (Hashtable row in (ArrayList)GameData("FusionDataList")["_dataList"])
			{
				if (ToInt(row["_evolutionLevel"]) == evolution) count = Math.Max(count, ToInt(row["_fusionLevel"]));
			}
			return count;
		}

		// The part's factor of Resources/UpgradeConfigData.json, else its default.
		private static float FusionFactor(string part)
		{
			Hashtable config = GameData("UpgradeConfigData");
			foreach (Hashtable row in (ArrayList)config["_fusionFactors"] ?? new ArrayList())
			{
				if (row["_part"] as string == part) return (float)ToDouble(row["_factor"]);
			}
			return (float)ToDouble(config["_defaultFusionFactor"]);
		}

		// The game's data file of that name under Resources/, loaded once.
		private static Hashtable GameData(string name)
		{
			Hashtable data;
			if (_gameData.TryGetValue(name, out data)) return data;
			string path = Path.Combine(Resources.Folder, name + ".json");
			data = EW3Json.jsonDecode(File.ReadAllText(path)) as Hashtable;
			if (data == null) throw new InvalidDataException(path + " is not a JSON object");
			return _gameData[name] = data;
		}

		private static double ToDouble(object value)
		{
			return value == null ? 0 : Convert.ToDouble(value);
		}

		private static int ToInt(object value)
		{
			return (int)Math.Round(ToDouble(value));
		}
	}
}
