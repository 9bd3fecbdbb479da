// Stand-in for the game's custom game server op "rune_upgrade" of messageType "rune_socket":
// combining runes. The runes are named by their place in the server's copy of the inventory
// (InventoryRecord); what a combine takes, costs and gives comes from the game's
// Resources/RuneDataList.json. A combine paid in hc always succeeds; one paid in sc succeeds at the
// rune's sc rate, the same way for the same number of combines the player made before.
using System;
using System.Collections;
using zenmetor.Telbeto.Server;

namespace zenmetor.Telbeto.Ops
{
	public class RuneOps : CgsOps
	{
		public const int ERROR_NOT_ENOUGH_CURRENCY = 148;
		public const int ERROR_NOT_COMBINABLE = 411;
		public const int ERROR_NOT_ENOUGH_RUNES = 412;
		public const int ERROR_BAD_COST_TYPE = 413;

		/// <summary>The token a failed combine gives.</summary>
		public const string FailToken = "token_rune";
		private const string CombinesAttribute = "rune_upgrades";

		public override void Register()
		{
			GameServer.RegisterOp("rune_socket", "rune_upgrade", Upgrade);
		}

		/// <summary>
		/// Combines _upgradeCount runes of the entry at "inventoryPos", for its _costHc ("costType"
		/// "hc") or _costSc ("sc"). They are used up either way; a success gives _successItemCount of
		/// _successItemId into the inventory, a failure _failItemCount rune tokens (counted apart).
		/// </summary>
		private static Hashtable Upgrade(CgsRequest request)
		{
			ServerPlayer player = request.player;
			Hashtable record = InventoryRecord.Load(player);
			ArrayList items = (ArrayList)record["items"];
			Hashtable entry = InventoryRecord.At(request, items);
			string runeId = entry["prop_id"] as string;
			Hashtable rune = GameFiles.Row("RuneDataList", "_id", runeId);
			if (rune == null || string.IsNullOrEmpty(rune["_successItemId"] as string)) throw new CgsError(ERROR_NOT_COMBINABLE, runeId + " does not combine");
			int used = GameFiles.ToInt(rune["_upgradeCount"]);
			if (InventoryRecord.Amount(entry) < used) throw new CgsError(ERROR_NOT_ENOUGH_RUNES, "fewer than " + used + " of " + runeId);
			string costType = request.GetString("costType");
			if (costType != "hc" && costType != "sc") throw new CgsError(ERROR_BAD_COST_TYPE, "costType is not hc or sc");
			string currency = costType == "hc" ? ServerPlayer.HC : ServerPlayer.SC;
			int price = GameFiles.ToInt(rune[costType == "hc" ? "_costHc" : "_costSc"]);
			if (player.GetCurrency(currency) < price) throw new CgsError(ERROR_NOT_ENOUGH_CURRENCY, "not enough " + currency);

			int combines = GameFiles.ToInt(GameServer.GetAttribute(player.id, CombinesAttribute));
			GameServer.SetAttribute(player.id, CombinesAttribute, (combines + 1).ToString());
			bool success = costType == "hc" || new Random(combines).NextDouble() < GameFiles.ToDouble(rune["_scSuccessRate"]);

			player.AddCurrency(currency, -price);
			InventoryRecord.RemoveFrom(items, entry, used);
			int count;
			if (player.items.TryGetValue(runeId, out count) && count > 0) player.AddItem(runeId, -Math.Min(count, used));

			Hashtable reply = new Hashtable();
			reply["op_type"] = request.opType;
			reply["is_success"] = success ? 1 : 0;
			reply["used_items"] = new ArrayList { Rewards.Entry(runeId, used) };
			if (success)
			{
				string successId = (string)rune["_successItemId"];
				int successCount = GameFiles.ToInt(rune["_successItemCount"]);
				InventoryRecord.Add(items, successId, successCount);
				reply["items"] = Rewards.Grant(player, new ArrayList { Rewards.Entry(successId, successCount) });
			}
			else
			{
				Hashtable token = Rewards.Entry(FailToken, GameFiles.ToInt(rune["_failItemCount"]));
				Rewards.Grant(player, new ArrayList { token });
				reply["token"] = token;
			}
			InventoryRecord.Save(player, record);
			Rewards.AddBalances(reply, player);
			return reply;
		}
	}
}
