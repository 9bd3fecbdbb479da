// Stand-in for the maker's asset bundle plugin (Zenmetor.AssetBundles): the "remote" bundle server is
// the game's folder Resources/AssetBundles/, holding one index per index name (NAME.json: a list of
// bundles {name, size, hash, url, type, assets}); the local cache is persistentDataPath/AssetBundles/,
// where a downloaded bundle is a small file, named after its URL's file name, holding its hash.
// Fetches and downloads advance frame by frame from a hidden runner script. An asset of a cached
// bundle loads as a blank placeholder prefab (the art is not here); a ScriptableObject loads from
// Resources/. The UI prefabs the game carries in its own bundles (widgets the screens load by path)
// are built by the game's view registry, which hands them over with AddPrefab.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using Zenmetor.Utils;

namespace Zenmetor.AssetBundles
{
	public static class AssetBundles
	{
		private static GameObject _holder;
		private static readonly Dictionary<string, GameObject> _placeholders = new Dictionary<string, GameObject>();
		private static readonly Dictionary<string, GameObject> _carried = new Dictionary<string, GameObject>();

		/// <summary>Serves the prefab for the asset (a UI prefab the game carries, as built by its view registry).</summary>
		public static void AddPrefab(string assetName, GameObject prefab)
		{
			_carried[assetName.ToLowerInvariant()] = prefab;
		}

		internal static string ServerFolder
		{
			get { return Path.Combine(Resources.Folder, "AssetBundles"); }
		}

		internal static string CacheFolder
		{
			get { return Path.Combine(Application.persistentDataPath, "AssetBundles"); }
		}

		/// <summary>The index named by the URL's file name (the first URL given), fetched over the next frames.</summary>
		public static IndexInfo GetOrCreateIndex(string[] indexUrls)
		{
			return DownloadManager.Runner.GetOrCreateIndex(indexUrls);
		}

		public static UnityEngine.Object Load(string name)
		{
			return Load(name, typeof(UnityEngine.Object));
		}

		/// <summary>
		/// A ScriptableObject type loads from Resources/; a prefab (GameObject) the game carries is the
		/// one handed over with AddPrefab, and one listed in a cached bundle is a blank placeholder named
		/// after the asset; anything else (textures, missing assets) is null.
		/// </summary>
		public static UnityEngine.Object Load(string name, Type type)
		{
			if (string.IsNullOrEmpty(name) || type == null) return null;
			if (typeof(ScriptableObject).IsAssignableFrom(type))
			{
				string ext = Path.GetExtension(name);
				return Resources.Load(ext.Length > 0 ? name.Substring(0, name.Length - ext.Length) : name, type);
			}
			if (!type.IsAssignableFrom(typeof(GameObject))) return null;
			GameObject carried;
			if (_carried.TryGetValue(name.ToLowerInvariant(), out carried) && carried != null) return carried;
			if (!IsInCachedBundle(name)) return null;
			return Placeholder(name);
		}

		/// <summary>Whether the bundle of that name in the index is in the local cache with the index's hash.</summary>
		internal static bool IsBundleCached(string indexName, string bundleName)
		{
			List<AssetBundleVersion> bundles = IndexInfo.ReadServerIndex(indexName);
			if (bundles == null) return false;
			foreach (AssetBundleVersion b in bundles)
			{
				if (b.name == bundleName) return IndexInfo.IsAssetBundleExistsLocally(new string[] { b.url }, b.hash);
			}
			return false;
		}

		// Looks through every index of the server for a bundle listing the asset that is cached.
		private static bool IsInCachedBundle(string assetName)
		{
			if (!Directory.Exists(ServerFolder)) return false;
			foreach (string file in Directory.GetFiles(ServerFolder, "*.json"))
			{
				List<AssetBundleVersion> bundles = IndexInfo.ReadServerIndex(Path.GetFileNameWithoutExtension(file));
				if (bundles == null) continue;
				foreach (AssetBundleVersion b in bundles)
				{
					if (b.Holds(assetName) && IndexInfo.IsAssetBundleExistsLocally(new string[] { b.url }, b.hash)) return true;
				}
			}
			return false;
		}

		// One blank prefab per asset, kept under an inactive holder so it runs nothing and stays out of
		// the scene; Object.Instantiate makes the live copies.
		private static GameObject Placeholder(string assetName)
		{
			if (_holder == null)
			{
				_placeholders.Clear();
				_holder = new GameObject("AssetBundles (loaded assets)");
				_holder.SetActive(false);
				UnityEngine.Object.DontDestroyOnLoad(_holder);
			}
			string key = assetName.ToLowerInvariant();
			GameObject prefab;
			if (!_placeholders.TryGetValue(key, out prefab))
			{
				prefab = new GameObject(Path.GetFileNameWithoutExtension(assetName));
				prefab.transform.parent = _holder.transform;
				_placeholders[key] = prefab;
			}
			return prefab;
		}
	}

	/// <summary>One bundle as an index lists it.</summary>
	public class AssetBundleVersion
	{
		public string name;
		public long size;
		public string hash;
		/// <summary>Its address on the server, relative to the index's (see IndexInfo.FormatAssetBundleURLs).</summary>
		public string url;
		public string type;
		internal string[] assets;

		// An asset is named by its full name or by its file name without extension, in any case.
		internal bool Holds(string assetName)
		{
			if (assets == null) return false;
			string shortName = Path.GetFileNameWithoutExtension(assetName);
			foreach (string a in assets)
			{
				if (string.Equals(a, assetName, StringComparison.OrdinalIgnoreCase)) return true;
				if (string.Equals(Path.GetFileNameWithoutExtension(a), shortName, StringComparison.OrdinalIgnoreCase)) return true;
			}
			return false;
		}
	}

	/// <summary>An index of the bundle server: fetched, checked, and the starting point of downloads.</summary>
	public class IndexInfo
	{
		public enum State { InProgress, Succeeded, Failed }

		public class Error
		{
			public readonly string message;

			public Error(string message)
			{
				this.message = message;
			}

			public override string ToString()
			{
				return message;
			}
		}

		// A fetch of the index file takes this many frames.
		private const int FetchFrames = 2;

		private static readonly Dictionary<string, KeyValuePair<DateTime, List<AssetBundleVersion>>> _parsed =
			new Dictionary<string, KeyValuePair<DateTime, List<AssetBundleVersion>>>();

		private readonly string _name;
		private readonly string _baseUrl;
		private readonly List<AssetBundleVersion> _versions = new List<AssetBundleVersion>();
		private List<AssetBundleVersion> _listed = new List<AssetBundleVersion>();
		private State _state = State.InProgress;
		private Error _error;
		private int _framesLeft;
		private Action _whenFetched;

		internal IndexInfo(string name, string baseUrl)
		{
			_name = name;
			_baseUrl = baseUrl;
			Fetch(null);
		}

		internal string Name
		{
			get { return _name; }
		}

		public State state
		{
			get { return _state; }
		}

		/// <summary>The bundles of the index, as the last BeginCheckAssetBundleStatus found them.</summary>
		public List<AssetBundleVersion> assetBundleVersion
		{
			get { return _versions; }
		}

		/// <summary>
		/// Fetches the index again and fills assetBundleVersion; done gets the outcome, failed the error
		/// first when there is one.
		/// </summary>
		public void BeginCheckAssetBundleStatus(Action<bool> done, Action<Error> failed)
		{
			Fetch(() =>
			{
				if (_state == State.Succeeded)
				{
					_versions.Clear();
					_versions.AddRange(_listed);
				}
				else if (failed != null)
				{
					failed(_error);
				}
				if (done != null) done(_state == State.Succeeded);
			});
		}

		/// <summary>True when a URL's cached file exists and holds that hash.</summary>
		public static bool IsAssetBundleExistsLocally(string[] urls, string hash)
		{
			if (urls == null || hash == null) return false;
			foreach (string url in urls)
			{
				string file = CacheFile(url);
				if (file != null && File.Exists(file) && File.ReadAllText(file).Trim() == hash) return true;
			}
			return false;
		}

		/// <summary>The bundles' full URLs: a relative one is put under the index's address.</summary>
		public string[] FormatAssetBundleURLs(string[] urls)
		{
			if (urls == null) return new string[0];
			var full = new string[urls.Length];
			for (int i = 0; i < urls.Length; i++)
			{
				string url = urls[i] ?? string.Empty;
				bool absolute = url.Contains("://") || Path.IsPathRooted(url);
				full[i] = absolute ? url : _baseUrl.TrimEnd('/', '\\') + "/" + url.TrimStart('/', '\\');
			}
			return full;
		}

		/// <summary>
		/// Downloads the bundle of that name into the cache over the coming frames; done(true) once it is
		/// written there, done(false) when the index does not list it.
		/// </summary>
		public DownloadManager.Info AddNewDownload(string name, string[] urls, string type, string hash, long size, Action<bool> done)
		{
			AssetBundleVersion listed = null;
			foreach (AssetBundleVersion b in _listed)
			{
				if (b.name == name) listed = b;
			}
			string url = urls != null && urls.Length > 0 ? urls[0] : (listed != null ? listed.url : name);
			return DownloadManager.Runner.Download(name, CacheFile(url), listed == null ? null : listed.hash, size, done);
		}

		// Starts a fetch of the index file; what waits on it runs when it ends.
		private void Fetch(Action then)
		{
			_state = State.InProgress;
			_framesLeft = FetchFrames;
			_whenFetched += then;
			DownloadManager.Runner.Track(this);
		}

		// Called by the runner each frame; true once the fetch has ended.
		internal bool Tick()
		{
			if (--_framesLeft > 0) return false;
			List<AssetBundleVersion> bundles = ReadServerIndex(_name);
			if (bundles != null)
			{
				_listed = bundles;
				_error = null;
				_state = State.Succeeded;
			}
			else
			{
				_error = new Error("the bundle server has no index \"" + _name + "\"");
				_state = State.Failed;
			}
			Action then = _whenFetched;
			_whenFetched = null;
			if (then != null) then();
			return true;
		}

		/// <summary>The bundles the server's index file lists, or null when there is no such (readable) index.</summary>
		internal static List<AssetBundleVersion> ReadServerIndex(string indexName)
		{
			string file = Path.Combine(AssetBundles.ServerFolder, indexName + ".json");
			if (!File.Exists(file)) return null;
			DateTime written = File.GetLastWriteTimeUtc(file);
			KeyValuePair<DateTime, List<AssetBundleVersion>> known;
			if (_parsed.TryGetValue(file, out known) && known.Key == written) return new List<AssetBundleVersion>(known.Value);
			var list = EW3Json.jsonDecode(File.ReadAllText(file)) as ArrayList;
			if (list == null) return null;
			var bundles = new List<AssetBundleVersion>();
			foreach (object item in list)
			{
				var entry = item as Hashtable;
				if (entry == null) continue;
				var b = new AssetBundleVersion();
				b.name = entry["name"] as string;
				b.size = entry["size"] is double ? (long)(double)entry["size"] : 0;
				b.hash = entry["hash"] as string;
				b.url = entry["url"] as string ?? b.name;
				b.type = entry["type"] as string;
				var assets = entry["assets"] as ArrayList;
				b.assets = new string[assets == null ? 0 : assets.Count];
				for (int i = 0; i < b.assets.Length; i++) b.assets[i] = assets[i] as string;
				bundles.Add(b);
			}
			_parsed[file] = new KeyValuePair<DateTime, List<AssetBundleVersion>>(written, bundles);
			return new List<AssetBundleVersion>(bundles);
		}

		/// <summary>The index name a URL or path names: its file name without extension.</summary>
		internal static string NameOf(string url)
		{
			return Path.GetFileNameWithoutExtension(FileNameOf(url));
		}

		/// <summary>The address of the folder a URL or path is in; the bundle server's folder when none.</summary>
		internal static string BaseOf(string url)
		{
			string u = StripQuery(url);
			int slash = Math.Max(u.LastIndexOf('/'), u.LastIndexOf('\\'));
			return slash > 0 ? u.Substring(0, slash) : AssetBundles.ServerFolder;
		}

		// A bundle's cached file is named after its URL's file name.
		private static string CacheFile(string url)
		{
			string file = FileNameOf(url);
			return file.Length == 0 ? null : Path.Combine(AssetBundles.CacheFolder, file);
		}

		private static string FileNameOf(string url)
		{
			string u = StripQuery(url);
			int slash = Math.Max(u.LastIndexOf('/'), u.LastIndexOf('\\'));
			return u.Substring(slash + 1);
		}

		private static string StripQuery(string url)
		{
			if (url == null) return string.Empty;
			int query = url.IndexOf('?');
			return query >= 0 ? url.Substring(0, query) : url;
		}
	}

	/// <summary>
	/// The downloads of bundles and fetches of indexes, advanced each frame by the hidden runner (this
	/// script, on its own object that lives across scenes). A fresh start of the game (its objects
	/// destroyed) gets a new runner, without the old one's indexes and downloads.
	/// </summary>
	public class DownloadManager : MonoBehaviour
	{
		/// <summary>A download under way: how much of the bundle was received.</summary>
		public class Info
		{
			internal readonly string _bundle;
			internal readonly string _cacheFile;
			internal readonly string _hash;
			internal readonly long _size;
			internal long _received;
			internal bool _fromCache;
			internal Action<bool> _done;

			internal Info(string bundle, string cacheFile, string hash, long size)
			{
				_bundle = bundle;
				_cacheFile = cacheFile;
				_hash = hash;
				_size = Math.Max(0, size);
			}

			/// <summary>From 0 to 1: the part of the bundle received so far.</summary>
			public float ReceivingProgress
			{
				get
				{
					if (_hash == null || _cacheFile == null) return 0f;
					if (_size == 0) return _received > 0 ? 1f : 0f;
					return Mathf.Clamp01((float)_received / _size);
				}
			}
		}

		// A download takes this many frames; one already in the cache, a single frame.
		private const int DownloadFrames = 10;

		private static DownloadManager _runner;
		private readonly Dictionary<string, IndexInfo> _indexes = new Dictionary<string, IndexInfo>();
		private readonly List<IndexInfo> _fetching = new List<IndexInfo>();
		private readonly List<Info> _downloads = new List<Info>();

		internal static DownloadManager Runner
		{
			get
			{
				if (_runner == null)
				{
					var go = new GameObject("AssetBundles");
					DontDestroyOnLoad(go);
					_runner = go.AddComponent<DownloadManager>();
				}
				return _runner;
			}
		}

		internal IndexInfo GetOrCreateIndex(string[] indexUrls)
		{
			string url = string.Empty;
			if (indexUrls != null)
			{
				foreach (string u in indexUrls)
				{
					if (!string.IsNullOrEmpty(u))
					{
						url = u;
						break;
					}
				}
			}
			string name = IndexInfo.NameOf(url);
			IndexInfo index;
			// A failed index is fetched anew: the next asking tries the server again.
			if (!_indexes.TryGetValue(name, out index) || index.state == IndexInfo.State.Failed)
			{
				index = new IndexInfo(name, IndexInfo.BaseOf(url));
				_indexes[name] = index;
			}
			return index;
		}

		internal void Track(IndexInfo index)
		{
			if (!_fetching.Contains(index)) _fetching.Add(index);
		}

		// hash is null for a bundle the index does not list: that download fails on the next frame.
		internal Info Download(string bundle, string cacheFile, string hash, long size, Action<bool> done)
		{
			foreach (Info running in _downloads)
			{
				if (running._bundle == bundle && running._cacheFile == cacheFile)
				{
					running._done += done;
					return running;
				}
			}
			var info = new Info(bundle, cacheFile, hash, size);
			info._fromCache = hash != null && cacheFile != null && File.Exists(cacheFile) && File.ReadAllText(cacheFile).Trim() == hash;
			info._done = done;
			_downloads.Add(info);
			return info;
		}

		private void Update()
		{
			foreach (IndexInfo index in _fetching.ToArray())
			{
				if (index.Tick()) _fetching.Remove(index);
			}
			foreach (Info info in _downloads.ToArray())
			{
				// A bundle the index does not list (or with no file name to cache it under) fails.
				bool listed = info._hash != null && info._cacheFile != null;
				if (listed && !Advance(info)) continue;
				_downloads.Remove(info);
				if (info._done != null) info._done(listed);
			}
		}

		// Receives one frame's part of the bundle; true once all of it is in the cache.
		private static bool Advance(Info info)
		{
			long step = info._fromCache ? info._size : Math.Max(1, info._size / DownloadFrames);
			info._received = Math.Min(Math.Max(info._size, 1), info._received + step);
			if (info._received < info._size) return false;
			Directory.CreateDirectory(Path.GetDirectoryName(info._cacheFile));
			File.WriteAllText(info._cacheFile, info._hash);
			return true;
		}
	}
}
