// Stand-in for the game's custom game server ops of messageType "energy": the player's energy of each
// type, which fills a point at a time up to its most, what a level costs (stubs/Telbeto/Data/energy.json),
// starting a level (which spends its cost) and filling a type up with hc.
using System;
using System.Collections;
using zenmetor.Telbeto.Server;

namespace zenmetor.Telbeto.Ops
{
	public class EnergyOps : CgsOps
	{
		public const int ERROR_UNKNOWN_TYPE = 311;
		public const int ERROR_NOT_ENOUGH_ENERGY = 312;
		public const int ERROR_BAD_DIFFICULTY = 313;
		public const int ERROR_ENERGY_FULL = 314;
		public const int ERROR_NOT_ENOUGH_HC = 315;

		private const string DataFile = "energy.json";

		public override void Register()
		{
			GameServer.RegisterOp("energy", "get_energy", GetEnergy);
			GameServer.RegisterOp("energy", "level_info", LevelInfo);
			GameServer.RegisterOp("energy", "start_level", StartLevel);
			GameServer.RegisterOp("energy", "refill", Refill);
		}

		/// <summary>The counters: {"energy": {type: {"value", "max", "next_point", "timer"}}}.</summary>
		private static Hashtable GetEnergy(CgsRequest request)
		{
			return Reply(request);
		}

		/// <summary>The counters, and the level's "level": {"energy_type": [...], "energy_cost": [...]} unless it costs none.</summary>
		private static Hashtable LevelInfo(CgsRequest request)
		{
			Hashtable reply = Reply(request);
			Hashtable level = Level(request.GetString("level"));
			if (level != null)
			{
				Hashtable info = new Hashtable();
				info["energy_type"] = level["energy_type"];
				info["energy_cost"] = level["energy_cost"];
				reply["level"] = info;
			}
			return reply;
		}

		/// <summary>Spends the level's cost at the difficulty ("level", "difficulty"); a level listed nowhere is free.</summary>
		private static Hashtable StartLevel(CgsRequest request)
		{
			string levelName = request.GetString("level");
			int difficulty = request.GetInt("difficulty", ERROR_BAD_DIFFICULTY);
			Hashtable level = Level(levelName);
			if (level != null)
			{
				ArrayList types = (ArrayList)level["energy_type"];
				ArrayList costs = (ArrayList)level["energy_cost"];
				if (difficulty < 0 || difficulty >= types.Count || difficulty >= costs.Count) throw new CgsError(ERROR_BAD_DIFFICULTY, "no difficulty " + difficulty);
				Spend(request.player, (string)types[difficulty], Convert.ToInt32(costs[difficulty]));
			}
			Hashtable reply = Reply(request);
			reply["level"] = levelName;
			reply["difficulty"] = difficulty;
			return reply;
		}

		/// <summary>Fills the type ("type") up for its refill price in hc.</summary>
		private static Hashtable Refill(CgsRequest request)
		{
			string type = request.GetString("type");
			Hashtable counter = Counter(type);
			int max = Convert.ToInt32(counter["max"]);
			int price = Convert.ToInt32(counter["refill_hc"]);
			if (Points(request.player, type) >= max) throw new CgsError(ERROR_ENERGY_FULL, type + " energy is full");
			if (request.player.hc < price) throw new CgsError(ERROR_NOT_ENOUGH_HC, "not enough hc");
			request.player.AddCurrency(ServerPlayer.HC, -price);
			request.player.energy[type] = max;
			request.player.energyTime[type] = DateTime.UtcNow;
			Hashtable reply = Reply(request);
			Rewards.AddBalances(reply, request.player);
			return reply;
		}

		/// <summary>Takes cost points of the type; throws ERROR_NOT_ENOUGH_ENERGY when the player has fewer.</summary>
		public static void Spend(ServerPlayer player, string type, int cost)
		{
			int points = Points(player, type);
			if (points < cost) throw new CgsError(ERROR_NOT_ENOUGH_ENERGY, "not enough " + type + " energy");
			// A full counter starts filling when it is spent from.
			if (points >= Convert.ToInt32(Counter(type)["max"])) player.energyTime[type] = DateTime.UtcNow;
			player.energy[type] = points - cost;
		}

		/// <summary>The reply's "energy": each type's counter as it is now.</summary>
		public static Hashtable Counters(ServerPlayer player)
		{
			Hashtable counters = new Hashtable();
			foreach (DictionaryEntry entry in (Hashtable)ServerData.Load(DataFile)["counters"])
			{
				string type = (string)entry.Key;
				Hashtable data = (Hashtable)entry.Value;
				int points = Points(player, type);
				int max = Convert.ToInt32(data["max"]);
				Hashtable counter = new Hashtable();
				counter["value"] = points;
				counter["max"] = max;
				counter["next_point"] = Convert.ToInt32(data["seconds_per_point"]);
				counter["timer"] = points >= max ? 0 : (DateTime.UtcNow - player.energyTime[type]).TotalSeconds;
				counters[type] = counter;
			}
			return counters;
		}

		private static Hashtable Reply(CgsRequest request)
		{
			Hashtable reply = new Hashtable();
			reply["op_type"] = request.opType;
			reply["energy"] = Counters(request.player);
			return reply;
		}

		// The type's points now: the points kept plus those filled since, at most its max (a new type is full).
		private static int Points(ServerPlayer player, string type)
		{
			Hashtable counter = Counter(type);
			int max = Convert.ToInt32(counter["max"]);
			int points;
			if (!player.energy.TryGetValue(type, out points))
			{
				player.energy[type] = max;
				player.energyTime[type] = DateTime.UtcNow;
				return max;
			}
			if (points < max)
			{
				double seconds = Convert.ToDouble(counter["seconds_per_point"]);
				int filled = (int)Math.Floor((DateTime.UtcNow - player.energyTime[type]).TotalSeconds / seconds);
				if (filled > 0)
				{
					points = Math.Min(max, points + filled);
					player.energyTime[type] = player.energyTime[type].AddSeconds(filled * seconds);
					player.energy[type] = points;
				}
			}
			return points;
		}

		private static Hashtable Counter(string type)
		{
			Hashtable counter = type == null ? null : ((Hashtable)ServerData.Load(DataFile)["counters"])[type] as Hashtable;
			if (counter == null) throw new CgsError(ERROR_UNKNOWN_TYPE, "no energy type " + type);
			return counter;
		}

		private static Hashtable Level(string levelName)
		{
			return levelName == null ? null : ((Hashtable)ServerData.Load(DataFile)["levels"])[levelName] as Hashtable;
		}
	}
}
