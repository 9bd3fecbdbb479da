// Stand-in for the game server's copy of the game's data: the data files of the game's Resources/
// folder (items, runes, evolution recipes, gachas and their groups, store discounts), which the
// server reads as the game does, so it counts as the game's screens show; loaded once.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using Zenmetor.Utils;

namespace zenmetor.Telbeto.Ops
{
	internal static class GameFiles
	{
		private static Dictionary<string, Hashtable> _files = new Dictionary<string, Hashtable>();

		/// <summary>The JSON object of Resources/(name).json; null when there is no such file.</summary>
		public static Hashtable Load(string name)
		{
			Hashtable data;
			if (_files.TryGetValue(name, out data)) return data;
			string path = Path.Combine(Resources.Folder, name + ".json");
			if (File.Exists(path))
			{
				data = EW3Json.jsonDecode(File.ReadAllText(path)) as Hashtable;
				if (data == null) throw new InvalidDataException(path + " is not a JSON object");
			}
			return _files[name] = data;
		}

		/// <summary>The row of the file's "_dataList" whose key has that value, or null.</summary>
		public static Hashtable Row(string name, string key, string value)
		{
			Hashtable data = Load(name);
			if (data == null) throw new InvalidOperationException("no Resources/" + name + ".json");
			foreach (object r in (ArrayList)data["_dataList"])
			{
				Hashtable row = r as Hashtable;
				if (row != null && value != null && row[key] as string == value) return row;
			}
			return null;
		}

		/// <summary>The item's row of ItemDataList, or null.</summary>
		public static Hashtable Item(string itemId)
		{
			return Row("ItemDataList", "_id", itemId);
		}

		/// <summary>The value as a whole number (0 when absent).</summary>
		public static int ToInt(object value)
		{
			return value == null ? 0 : (int)Math.Round(Convert.ToDouble(value));
		}

		public static double ToDouble(object value)
		{
			return value == null ? 0 : Convert.ToDouble(value);
		}

		/// <summary>Pacific time, which the game's sale windows are given in.</summary>
		public static DateTime PstNow
		{
			get { return DateTime.UtcNow.AddHours(-8); }
		}

		/// <summary>Whether now (Pacific time) lies in the window of "yyyy-MM-dd HH:mm:ss" texts; an empty end means no window.</summary>
		public static bool InWindow(string start, string end)
		{
			if (string.IsNullOrEmpty(start) || string.IsNullOrEmpty(end)) return false;
			DateTime now = PstNow;
			return now >= Parse(start) && now < Parse(end);
		}

		private static DateTime Parse(string text)
		{
			string[] parts = text.Split(new[] { ' ', '-', ':', ',' }, StringSplitOptions.RemoveEmptyEntries);
			int[] n = new int[6];
			for (int i = 0; i < parts.Length && i < n.Length; i++) n[i] = int.Parse(parts[i]);
			return new DateTime(n[0], n[1], n[2], n[3], n[4], n[5]);
		}
	}
}
