// Stand-in for the game's custom game server ops "do_evolution" and "do_tutorial" of messageType
// "evolution": an item's evolution to its next grade, for its recipe's materials and sc. The item
// and the materials are those of the server's copy of the inventory (InventoryRecord); the recipes
// and fusion levels come from the game's Resources/EvolutionDataList.json and FusionDataList.json.
using System;
using System.Collections;
using zenmetor.Telbeto.Server;

namespace zenmetor.Telbeto.Ops
{
	public class EvolutionOps : CgsOps
	{
		public const int ERROR_NOT_ENOUGH_CURRENCY = 148;
		public const int ERROR_CANNOT_EVOLVE = 421;
		public const int ERROR_NO_RECIPE = 422;
		public const int ERROR_FUSION_LEVEL = 423;
		public const int ERROR_MISSING_MATERIALS = 424;
		public const int ERROR_TUTORIAL_DONE = 425;

		/// <summary>The evolutions an item goes through.</summary>
		public const int MaxEvolutionLevel = 3;
		private const string TutorialAttribute = "evolution_tutorial_done";

		public override void Register()
		{
			GameServer.RegisterOp("evolution", "do_evolution", DoEvolution);
			GameServer.RegisterOp("evolution", "do_tutorial", DoTutorial);
		}

		/// <summary>
		/// Evolves the item at "inventoryPos", which must be at the last fusion level of its grade:
		/// its recipe's materials leave the inventory and its _costSc the sc; the item goes to the next
		/// evolution level at fusion level 0.
		/// </summary>
		private static Hashtable DoEvolution(CgsRequest request)
		{
			ServerPlayer player = request.player;
			Hashtable record = InventoryRecord.Load(player);
			ArrayList items = (ArrayList)record["items"];
			Hashtable item = Evolvable(request, items);
			Hashtable itemData = GameFiles.Item((string)item["prop_id"]);
			int evolution = GameFiles.ToInt(item["evolution_level"]);
			Hashtable recipe = Recipe(GameFiles.ToInt(itemData["_level"]), GameFiles.ToInt(itemData["_rareLevel"]), evolution);
			if (recipe == null) throw new CgsError(ERROR_NO_RECIPE, "no recipe for " + item["prop_id"] + " at evolution " + evolution);
			if (GameFiles.ToInt(item["fusion_level"]) != LastFusionLevel(evolution)) throw new CgsError(ERROR_FUSION_LEVEL, "the item is not at its last fusion level");
			ArrayList used = new ArrayList();
			foreach (Hashtable need in (ArrayList)recipe["_needList"])
			{
				string materialId = (string)need["_itemId"];
				int count = GameFiles.ToInt(need["_count"]);
				if (InventoryRecord.Count(items, materialId) < count) throw new CgsError(ERROR_MISSING_MATERIALS, "fewer than " + count + " of " + materialId);
				used.Add(Rewards.Entry(materialId, count));
			}
			int sc = GameFiles.ToInt(recipe["_costSc"]);
			if (player.sc < sc) throw new CgsError(ERROR_NOT_ENOUGH_CURRENCY, "not enough sc");

			player.AddCurrency(ServerPlayer.SC, -sc);
			foreach (Hashtable entry in used)
			{
				string materialId = (string)entry["prop_id"];
				int count = (int)entry["count"];
				InventoryRecord.Remove(items, materialId, count);
				int have;
				if (player.items.TryGetValue(materialId, out have) && have > 0) player.AddItem(materialId, -Math.Min(have, count));
			}
			return Evolve(request, record, item, used);
		}

		/// <summary>The evolution tutorial's free evolution, once per player: no materials, no sc.</summary>
		private static Hashtable DoTutorial(CgsRequest request)
		{
			Hashtable record = InventoryRecord.Load(request.player);
			Hashtable item = Evolvable(request, (ArrayList)record["items"]);
			if (GameServer.GetAttribute(request.player.id, TutorialAttribute) != null) throw new CgsError(ERROR_TUTORIAL_DONE, "the evolution tutorial's evolution was made");

			GameServer.SetAttribute(request.player.id, TutorialAttribute, "1");
			return Evolve(request, record, item, new ArrayList());
		}

		// Moves the item up a grade and answers {"item": the item with its "pos", "used_items", balances}.
		private static Hashtable Evolve(CgsRequest request, Hashtable record, Hashtable item, ArrayList used)
		{
			item["evolution_level"] = GameFiles.ToInt(item["evolution_level"]) + 1;
			item["fusion_level"] = 0;
			item["fusion_xp"] = 0;
			InventoryRecord.Save(request.player, record);
			Hashtable evolved = (Hashtable)item.Clone();
			evolved["pos"] = ((ArrayList)record["items"]).IndexOf(item);
			Hashtable reply = new Hashtable();
			reply["op_type"] = request.opType;
			reply["item"] = evolved;
			reply["used_items"] = used;
			Rewards.AddBalances(reply, request.player);
			return reply;
		}

		// The item at the place: equipment (not vanity or a pet) below the last evolution.
		private static Hashtable Evolvable(CgsRequest request, ArrayList items)
		{
			Hashtable item = InventoryRecord.At(request, items);
			Hashtable data = GameFiles.Item(item["prop_id"] as string);
			string part = data == null ? null : data["_part"] as string;
			if (data == null || data["_type"] as string != "EQUIPMENT" || part == "vanity" || part == "pet") throw new CgsError(ERROR_CANNOT_EVOLVE, "the item is no equipment");
			if (GameFiles.ToInt(item["evolution_level"]) >= MaxEvolutionLevel) throw new CgsError(ERROR_CANNOT_EVOLVE, "the item is at its last evolution");
			return item;
		}

		// The recipe of EvolutionDataList for the item level, rarity and evolution level, or null.
		private static Hashtable Recipe(int level, int rareLevel, int evolution)
		{
			foreach (Hashtable row in (ArrayList)GameFiles.Load("EvolutionDataList")["_dataList"])
			{
				if (GameFiles.ToInt(row["_level"]) == level && GameFiles.ToInt(row["_rareLevel"]) == rareLevel && GameFiles.ToInt(row["_evolutionLevel"]) == evolution) return row;
			}
			return null;
		}

		// The last fusion level of the evolution grade in FusionDataList.
		private static int LastFusionLevel(int evolution)
		{
			int last = 0;
			foreach (Hashtable row in (ArrayList)GameFiles.Load("FusionDataList")["_dataList"])
			{
				if (GameFiles.ToInt(row["_evolutionLevel"]) == evolution) last = Math.Max(last, GameFiles.ToInt(row["_fusionLevel"]));
			}
			return last;
		}
	}
}
