// Stand-in for the game's custom game server ops of messageType "tower": entering the tower map (the
// towers, their checkpoints and costs, the player's and the friends' farthest waves), the enemies of a
// tower's wave, from the server's data (stubs/Telbeto/Data/towers.json), made harder as the waves go
// up, entering a tower at a checkpoint (spending tower energy, handing out the waves) and the end of a
// run (the farthest wave kept, a new checkpoint rewarded).
using System;
using System.Collections;
using System.IO;
using UnityEngine;
using Zenmetor.Utils;
using zenmetor.Telbeto.Server;

namespace zenmetor.Telbeto.Ops
{
	public class TowerOps : CgsOps
	{
		public const int ERROR_UNKNOWN_TOWER = 301;
		public const int ERROR_BAD_WAVE = 302;
		public const int ERROR_CHECKPOINT_LOCKED = 303;

		private const string DataFile = "stubs/Telbeto/Data/towers.json";
		// Indices of the "property" array that grow with the wave: hitPoint and the five damages.
		private static readonly int[] Scaled = { 1, 2, 4, 6, 8, 10 };
		private static Hashtable _towers;

		public override void Register()
		{
			GameServer.RegisterOp("tower", "tower_wave_test", WaveTest);
			GameServer.RegisterOp("tower", "enter_map", EnterMap);
			GameServer.RegisterOp("tower", "enter_level", EnterLevel);
			GameServer.RegisterOp("tower", "finish", Finish);
		}

		/// <summary>
		/// Entering the tower map: the ids of its towers, in order; per tower in "towers_info" its
		/// "interval" (the waves between checkpoints), "cost" (tower energy an entry takes), the
		/// player's "best" (farthest wave cleared) and "friends" ([{"id", "nickname", "best"}], the
		/// friends who cleared a wave there); and the energy counters.
		/// </summary>
		private static Hashtable EnterMap(CgsRequest request)
		{
			ArrayList ids = new ArrayList();
			foreach (object id in Towers().Keys)
			{
				if (!((string)id).StartsWith("_")) ids.Add(id);
			}
			ids.Sort(StringComparer.Ordinal);
			Hashtable infos = new Hashtable();
			foreach (string id in ids)
			{
				Hashtable tower = (Hashtable)Towers()[id];
				Hashtable info = new Hashtable();
				info["interval"] = ToInt(tower["checkpoint_interval"]);
				info["cost"] = ToInt(tower["energy_cost"]);
				info["best"] = Best(request.player, id);
				ArrayList friends = new ArrayList();
				foreach (string friendId in GameServer.GetFriends(request.player.id))
				{
					ServerPlayer friend = GameServer.GetPlayer(friendId);
					if (friend == null || Best(friend, id) <= 0) continue;
					Hashtable record = new Hashtable();
					record["id"] = friend.id;
					record["nickname"] = friend.nickName;
					record["best"] = Best(friend, id);
					friends.Add(record);
				}
				info["friends"] = friends;
				infos[id] = info;
			}
			Hashtable reply = new Hashtable();
			reply["op_type"] = request.opType;
			reply["towers"] = ids;
			reply["towers_info"] = infos;
			reply["energy"] = EnergyOps.Counters(request.player);
			return reply;
		}

		/// <summary>
		/// Enters "tower_id" at "wave_index", the first wave after a checkpoint the player has reached
		/// (1, interval + 1, ...), spending the tower's cost of tower energy. Replies the energy and
		/// "waves": the tower's waves_per_entry waves from there, each [wave index, seconds it may
		/// take, enemies, vp], an enemy [id, count, loot xp, loot vp, its 15 properties, a loot table
		/// ({item id: count}, "money" among them) for each of the count].
		/// </summary>
		private static Hashtable EnterLevel(CgsRequest request)
		{
			string towerId;
			Hashtable tower = Tower(request, out towerId);
			int start = request.GetInt("wave_index", ERROR_BAD_WAVE);
			int interval = ToInt(tower["checkpoint_interval"]);
			if (start < 1 || (start - 1) % interval != 0) throw new CgsError(ERROR_BAD_WAVE, "wave_index is not a checkpoint's first wave");
			if (start - 1 > Best(request.player, towerId)) throw new CgsError(ERROR_CHECKPOINT_LOCKED, "checkpoint not reached");
			EnergyOps.Spend(request.player, "tower", ToInt(tower["energy_cost"]));

			ArrayList waves = new ArrayList();
			for (int wave = start; wave < start + ToInt(tower["waves_per_entry"]); wave++)
			{
				ArrayList enemies = new ArrayList();
				foreach (Hashtable data in Group(tower, wave))
				{
					int count = Count(data, wave);
					int score = ToInt(data["score"]);
					ArrayList tables = new ArrayList();
					for (int k = 0; k < count; k++)
					{
						tables.Add(LootTable((ArrayList)data["loot"], score, wave, k));
					}
					enemies.Add(new ArrayList { data["id"], count, score, score / 10, Property((ArrayList)data["property"], Scale(wave)), tables });
				}
				waves.Add(new ArrayList { wave, ToInt(tower["wave_time"]), enemies, ToInt(tower["wave_vp"]) });
			}
			Hashtable reply = new Hashtable();
			reply["op_type"] = request.opType;
			reply["tower_id"] = towerId;
			reply["waves"] = waves;
			reply["energy"] = EnergyOps.Counters(request.player);
			return reply;
		}

		/// <summary>
		/// The end of a run in "tower_id" whose farthest cleared wave was "wave_index": keeps the
		/// player's best (and the tower's leaderboard entry). Reaching a new checkpoint grants the
		/// tower's savepoint_reward, replied as "reward" ({"rewards": all it gives, "items": the items
		/// among them, "hc_current", ...}).
		/// </summary>
		private static Hashtable Finish(CgsRequest request)
		{
			string towerId;
			Hashtable tower = Tower(request, out towerId);
			int wave = request.GetInt("wave_index", ERROR_BAD_WAVE);
			if (wave < 0) throw new CgsError(ERROR_BAD_WAVE, "wave_index below 0");
			int interval = ToInt(tower["checkpoint_interval"]);
			int old = Best(request.player, towerId);
			bool newCheckpoint = wave / interval > old / interval;

			Hashtable reply = new Hashtable();
			reply["op_type"] = request.opType;
			reply["tower_id"] = towerId;
			if (wave > old)
			{
				request.player.towerBest[towerId] = wave;
				GameServer.SetLeaderboardEntry((string)tower["leaderboard"], request.player.id, wave, request.player.nickName);
			}
			if (newCheckpoint)
			{
				ArrayList reward = Rewards.Parse(tower["savepoint_reward"]);
				if (reward == null) throw new InvalidOperationException("bad savepoint_reward of " + towerId);
				Hashtable given = new Hashtable();
				given["rewards"] = reward;
				given["items"] = Rewards.Grant(request.player, reward);
				Rewards.AddBalances(given, request.player);
				reply["reward"] = given;
			}
			reply["best"] = Best(request.player, towerId);
			reply["new_checkpoint"] = newCheckpoint;
			return reply;
		}

		private static int Best(ServerPlayer player, string towerId)
		{
			int best;
			return player.towerBest.TryGetValue(towerId, out best) ? best : 0;
		}

		// The enemy's loot for the k-th of its count in the wave: money of its score, and on every
		// other one an item of its table, chosen by the wave and k.
		private static Hashtable LootTable(ArrayList table, int score, int wave, int k)
		{
			Hashtable loot = new Hashtable();
			loot[Rewards.Money] = score;
			if (table.Count > 0 && (wave + k) % 2 == 0) loot[(string)table[(wave - 1 + k) % table.Count]] = 1;
			return loot;
		}

		private static ArrayList Group(Hashtable tower, int wave)
		{
			ArrayList groups = (ArrayList)tower["wave_groups"];
			return (ArrayList)groups[(wave - 1) % groups.Count];
		}

		private static int Count(Hashtable data, int wave)
		{
			return ToInt(data["count"]) + (wave - 1) / 5;
		}

		private static double Scale(int wave)
		{
			return 1 + 0.1 * (wave - 1);
		}

		/// <summary>
		/// Wave n (from 1) uses wave group (n-1)%5; each enemy comes (n-1)/5 more times than its base
		/// count, with hit points and damages times 1 + 0.1*(n-1), and drops one or two items of its
		/// loot table, chosen by the wave.
		/// </summary>
		private static Hashtable WaveTest(CgsRequest request)
		{
			Hashtable tower = Towers()[request.GetString("tower_id") ?? string.Empty] as Hashtable;
			if (tower == null) throw new CgsError(ERROR_UNKNOWN_TOWER, "unknown tower");
			int wave = request.GetInt("wave_index", ERROR_BAD_WAVE);
			if (wave < 1) throw new CgsError(ERROR_BAD_WAVE, "wave_index starts at 1");
			Hashtable enemies = new Hashtable();
			int totalScore = 0;
			foreach (Hashtable data in Group(tower, wave))
			{
				int count = Count(data, wave);
				int score = ToInt(data["score"]);
				totalScore += score * count;

				Hashtable enemy = new Hashtable();
				enemy["count"] = count;
				enemy["ai_type"] = data["ai_type"];
				enemy["score"] = score;
				enemy["type"] = data["type"];
				enemy["property"] = Property((ArrayList)data["property"], Scale(wave));
				enemy["loot"] = Loot((ArrayList)data["loot"], wave);
				enemies[data["id"]] = enemy;
			}

			Hashtable reply = new Hashtable();
			reply["wave_index"] = wave;
			reply["total_score"] = totalScore;
			reply["enemy"] = enemies;
			return reply;
		}

		private static ArrayList Property(ArrayList data, double scale)
		{
			ArrayList property = new ArrayList();
			for (int i = 0; i < data.Count; i++)
			{
				double value = (double)data[i];
				// critRate (index 12) is a fraction; the rest are whole numbers.
				if (i == 12) property.Add(value);
				else property.Add(Array.IndexOf(Scaled, i) >= 0 ? (int)Math.Round(value * scale) : ToInt(value));
			}
			return property;
		}

		// The table's item at the wave's place, and on even waves the next one too: [{itemId: 1}, ...].
		private static ArrayList Loot(ArrayList table, int wave)
		{
			ArrayList loot = new ArrayList();
			if (table.Count == 0) return loot;
			loot.Add(OneItem((string)table[(wave - 1) % table.Count]));
			if (wave % 2 == 0 && table.Count > 1) loot.Add(OneItem((string)table[wave % table.Count]));
			return loot;
		}

		private static Hashtable OneItem(string itemId)
		{
			Hashtable item = new Hashtable();
			item[itemId] = 1;
			return item;
		}

		private static int ToInt(object value)
		{
			return (int)Math.Round(Convert.ToDouble(value));
		}

		// The tower named by the request's "tower_id"; CgsError when there is none of that id.
		private static Hashtable Tower(CgsRequest request, out string towerId)
		{
			towerId = request.GetString("tower_id") ?? string.Empty;
			Hashtable tower = Towers()[towerId] as Hashtable;
			if (tower == null || towerId.StartsWith("_")) throw new CgsError(ERROR_UNKNOWN_TOWER, "unknown tower");
			return tower;
		}

		// The data file beside the sources: the folder above Resources/, else a folder above the program.
		private static Hashtable Towers()
		{
			if (_towers != null) return _towers;
			string first = Path.Combine(Path.GetFullPath(Path.Combine(Resources.Folder, "..")), DataFile);
			string path = first;
			for (DirectoryInfo dir = new DirectoryInfo(AppContext.BaseDirectory); !File.Exists(path) && dir != null; dir = dir.Parent)
			{
				path = Path.Combine(dir.FullName, DataFile);
			}
			if (!File.Exists(path)) throw new FileNotFoundException("no tower data", first);
			_towers = EW3Json.jsonDecode(File.ReadAllText(path)) as Hashtable;
			if (_towers == null) throw new InvalidDataException(path + " is not a JSON object");
			return _towers;
		}
	}
}
