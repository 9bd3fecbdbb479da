// Stand-in for the game server's data files: the JSON files of stubs/Telbeto/Data/ that the ops
// read (gift packs, invite rewards, store rows, app-store products, first pay, soul store), loaded once.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using Zenmetor.Utils;

namespace zenmetor.Telbeto.Ops
{
	internal static class ServerData
	{
		private const string DataFolder = "stubs/Telbeto/Data";
		private static Dictionary<string, Hashtable> _files = new Dictionary<string, Hashtable>();

		/// <summary>The JSON object of the data file (e.g. "gifts.json"): beside the sources, found as TowerOps finds its file.</summary>
		public static Hashtable Load(string fileName)
		{
			Hashtable data;
			if (_files.TryGetValue(fileName, out data)) return data;
			string file = DataFolder + "/" + fileName;
			string first = Path.Combine(Path.GetFullPath(Path.Combine(Resources.Folder, "..")), file);
			string path = first;
			for (DirectoryInfo dir = new DirectoryInfo(AppContext.BaseDirectory); !File.Exists(path) && dir != null; dir = dir.Parent)
			{
				path = Path.Combine(dir.FullName, file);
			}
			if (!File.Exists(path)) throw new FileNotFoundException("no server data " + fileName, first);
			data = EW3Json.jsonDecode(File.ReadAllText(path)) as Hashtable;
			if (data == null) throw new InvalidDataException(path + " is not a JSON object");
			return _files[fileName] = data;
		}
	}
}
