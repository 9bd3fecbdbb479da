// Stand-in for the Unity engine's Resources, ScriptableObject and TextAsset: assets are files in the
// game's Resources/ folder (the GAME_RESOURCES setting, else the nearest Resources/ above the program).
// A .json asset whose type is asked for fills that ScriptableObject's fields; a .prefab asset (JSON:
// {"components": [script type names]}) is a prefab, a GameObject holding those components (the art is
// not here); any other is a TextAsset.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Text.Json;

namespace UnityEngine
{
	public class ScriptableObject : Object
	{
		public static T CreateInstance<T>() where T : ScriptableObject { return (T)CreateInstance(typeof(T)); }

		public static ScriptableObject CreateInstance(Type type)
		{
			var so = (ScriptableObject)Activator.CreateInstance(type, true);
			so.name = type.Name;
			return so;
		}
	}

	public class TextAsset : Object
	{
		public string text { get; internal set; }
	}

	public static class Resources
	{
		public static string Folder
		{
			get
			{
				string path = Environment.GetEnvironmentVariable("GAME_RESOURCES");
				if (!string.IsNullOrEmpty(path)) return path;
				foreach (string start in new[] { AppContext.BaseDirectory, Directory.GetCurrentDirectory() })
				{
					for (var dir = new DirectoryInfo(start); dir != null; dir = dir.Parent)
					{
						if (File.Exists(Path.Combine(dir.FullName, "Game.csproj"))) return Path.Combine(dir.FullName, "Resources");
					}
				}
				return Path.Combine(Directory.GetCurrentDirectory(), "Resources");
			}
		}

		private static string FindFile(string path)
		{
			string dir = Path.GetDirectoryName(Path.Combine(Folder, path));
			if (!Directory.Exists(dir)) return null;
			string[] files = Directory.GetFiles(dir, Path.GetFileName(path) + ".*");
			return files.Length > 0 ? files[0] : null;
		}

		public static Object Load(string path) { return Load(path, typeof(Object)); }

		public static T Load<T>(string path) where T : Object { return Load(path, typeof(T)) as T; }

		public static Object Load(string path, Type type)
		{
			string file = FindFile(path);
			if (file == null) return null;
			string text = File.ReadAllText(file);
			if (Path.GetExtension(file) == ".prefab")
			{
				return type.IsAssignableFrom(typeof(GameObject)) ? Prefab(path, text) : null;
			}
			if (typeof(ScriptableObject).IsAssignableFrom(type))
			{
				ScriptableObject so = ScriptableObject.CreateInstance(type);
				so.name = Path.GetFileName(path);
				using (JsonDocument doc = JsonDocument.Parse(text)) Fill(so, doc.RootElement);
				return so;
			}
			return new TextAsset { name = Path.GetFileName(path), text = text };
		}

		// Only prefabs are kept, and they stay in use, so there is nothing to unload.
		public static void UnloadUnusedAssets() { }

		private static GameObject _prefabHolder;
		private static readonly Dictionary<string, GameObject> _prefabs = new Dictionary<string, GameObject>();

		// One prefab per path, kept under an inactive holder so it runs nothing and stays out of the
		// scene; Object.Instantiate makes the live copies.
		private static GameObject Prefab(string path, string text)
		{
			if (_prefabHolder == null)
			{
				_prefabs.Clear();
				_prefabHolder = new GameObject("Resources (loaded prefabs)");
				_prefabHolder.SetActive(false);
			}
			GameObject prefab;
			if (_prefabs.TryGetValue(path, out prefab)) return prefab;
			prefab = new GameObject(Path.GetFileName(path));
			prefab.transform.parent = _prefabHolder.transform;
			using (JsonDocument doc = JsonDocument.Parse(text))
			{
				JsonElement components;
				if (doc.RootElement.TryGetProperty("components", out components))
				{
					foreach (JsonElement name in components.EnumerateArray()) prefab.AddComponent(ScriptType(name.GetString()));
				}
			}
			return _prefabs[path] = prefab;
		}

		private static Type ScriptType(string name)
		{
			foreach (Assembly assembly in AppDomain.CurrentDomain.GetAssemblies())
			{
				Type type = assembly.GetType(name);
				if (type != null && typeof(Component).IsAssignableFrom(type)) return type;
			}
			throw new InvalidDataException("no script type " + name + " for a prefab");
		}

		/// <summary>Sets the object's public fields from the JSON object's members of the same names.</summary>
		internal static void Fill(object target, JsonElement json)
		{
			foreach (JsonProperty p in json.EnumerateObject())
			{
				FieldInfo f = target.GetType().GetField(p.Name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
				if (f != null) f.SetValue(target, Convert(p.Value, f.FieldType));
			}
		}

		private static object Convert(JsonElement v, Type type)
		{
			if (v.ValueKind == JsonValueKind.Null) return null;
			if (type == typeof(string)) return v.GetString();
			if (type == typeof(bool)) return v.GetBoolean();
			if (type.IsEnum) return v.ValueKind == JsonValueKind.String ? Enum.Parse(type, v.GetString()) : Enum.ToObject(type, v.GetInt32());
			if (type.IsPrimitive) return System.Convert.ChangeType(v.GetDouble(), type);
			if (type.IsArray)
			{
				Type e = type.GetElementType();
				var a = Array.CreateInstance(e, v.GetArrayLength());
				int i = 0;
				foreach (JsonElement item in v.EnumerateArray()) a.SetValue(Convert(item, e), i++);
				return a;
			}
			if (typeof(IList).IsAssignableFrom(type))
			{
				var list = (IList)Activator.CreateInstance(type);
				foreach (JsonElement item in v.EnumerateArray()) list.Add(Convert(item, type.GetGenericArguments()[0]));
				return list;
			}
			object obj = Activator.CreateInstance(type);
			Fill(obj, v);
			return obj;
		}
	}
}
