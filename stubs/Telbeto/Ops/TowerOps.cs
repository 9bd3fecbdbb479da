// Stand-in for the game's custom game server ops of messageType "tower": entering the tower map, and
// the enemies of a tower's wave, from the server's data (stubs/Telbeto/Data/towers.json), made
// harder as the waves go up.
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

		private const string DataFile = "stubs/Telbeto/Data/towers.json";
		// Indices of the "property" array that grow with the wave: hitPoint and the five damages.
		private static readonly int[] Scaled = { 1, 2, 4, 6, 8, 10 };
		private static Hashtable _towers;

		public override void Register()
		{
			GameServer.RegisterOp("tower", "tower_wave_test", WaveTest);
			GameServer.RegisterOp("tower", "enter_map", EnterMap);
		}

		/// <summary>Entering the tower map: the ids of its towers, in order.</summary>
		private static Hashtable EnterMap(CgsRequest request)
		{
			ArrayList ids = new ArrayList();
			foreach (object id in Towers().Keys)
			{
				if (!((string)id).StartsWith("_")) ids.Add(id);
			}
			ids.Sort(StringComparer.Ordinal);
			Hashtable reply = new Hashtable();
			reply["op_type"] = request.opType;
			reply["towers"] = ids;
			return reply;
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
			ArrayList groups = (ArrayList)tower["wave_groups"];
			ArrayList group = (ArrayList)groups[(wave - 1) % groups.Count];

			Hashtable enemies = new Hashtable();
			int totalScore = 0;
			foreach (Hashtable data in group)
			{
				int count = ToInt(data["count"]) + (wave - 1) / 5;
				int score = ToInt(data["score"]);
				totalScore += score * count;

				Hashtable enemy = new Hashtable();
				enemy["count"] = count;
				enemy["ai_type"] = data["ai_type"];
				enemy["score"] = score;
				enemy["type"] = data["type"];
				enemy["property"] = Property((ArrayList)data["property"], 1 + 0.1 * (wave - 1));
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
