// Stand-in for the game's world download plugin (EW3DownloadManager and its progress view), built on
// the asset bundle stand-in: a world's bundles come from the bundle server's index "content"
// (Resources/AssetBundles/content.json) into the local cache; a world whose bundles all arrived is
// recorded in PlayerPrefs as downloaded. The view shows progress as console lines.
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Zenmetor.AssetBundles;

public class EW3DownloadManager : MonoBehaviour
{
	public enum ServerSelectionType
	{
		SST_Global,
		SST_China
	}

	// The index of the bundle server that lists the worlds' bundles.
	private const string WorldIndex = "content";
	private const string WorldDownloadedKey = "EW3DownloadManager.World.";

	private static ServerSelectionType _serverSelection = ServerSelectionType.SST_Global;
	private static EW3DownloadManager _instance;

	private IndexInfo _index;
	private bool _starting;
	private readonly List<WorldBundlesData> _worlds = new List<WorldBundlesData>();
	private readonly List<string> _queued = new List<string>();
	private readonly Dictionary<string, DownloadManager.Info> _downloads = new Dictionary<string, DownloadManager.Info>();
	private readonly List<string> _failed = new List<string>();

	/// <summary>The game server region the player plays on; global unless set.</summary>
	public static ServerSelectionType ServerSelection
	{
		get { return _serverSelection; }
		set { _serverSelection = value; }
	}

	public static EW3DownloadManager Instance
	{
		get
		{
			if (_instance == null)
			{
				var go = new GameObject("EW3DownloadManager");
				DontDestroyOnLoad(go);
				_instance = go.AddComponent<EW3DownloadManager>();
			}
			return _instance;
		}
	}

	/// <summary>Downloads the world's bundles that are not in the cache yet (each only once).</summary>
	public void AddNewDownload(WorldBundlesData world)
	{
		if (world == null || world._bundles == null) return;
		if (FindWorld(world._worldName) == null) _worlds.Add(world);
		foreach (string bundle in world._bundles)
		{
			if (string.IsNullOrEmpty(bundle) || _queued.Contains(bundle) || _downloads.ContainsKey(bundle)) continue;
			if (IsAssetBundleDownloaded(bundle)) continue;
			_failed.Remove(bundle);
			_queued.Add(bundle);
		}
		if (!_starting && _queued.Count > 0) StartCoroutine(StartQueued());
		CheckWorlds();
	}

	/// <summary>True when the bundle is in the cache with the hash the index gives it.</summary>
	public bool IsAssetBundleDownloaded(string bundleName)
	{
		return AssetBundles.IsBundleCached(WorldIndex, bundleName);
	}

	/// <summary>True once all the world's bundles have been downloaded (kept in PlayerPrefs).</summary>
	public bool WorldWasDownloaded(string worldName)
	{
		return PlayerPrefs.GetInt(WorldDownloadedKey + worldName, 0) == 1;
	}

	/// <summary>Whether the world's download is still under way.</summary>
	internal bool IsDownloading(string worldName)
	{
		return FindWorld(worldName) != null;
	}

	/// <summary>From 0 to 1: the part of the world's bundles received.</summary>
	internal float GetWorldProgress(WorldBundlesData world)
	{
		int count = 0;
		float sum = 0f;
		foreach (string bundle in world._bundles)
		{
			if (string.IsNullOrEmpty(bundle)) continue;
			count++;
			DownloadManager.Info info;
			if (_downloads.TryGetValue(bundle, out info)) sum += info.ReceivingProgress;
			else if (IsAssetBundleDownloaded(bundle)) sum += 1f;
		}
		return count == 0 ? 1f : sum / count;
	}

	// Fetches and checks the index (over a few frames), then starts the queued bundles' downloads.
	private IEnumerator StartQueued()
	{
		_starting = true;
		if (_index == null || _index.state == IndexInfo.State.Failed)
		{
			_index = AssetBundles.GetOrCreateIndex(new string[] { WorldIndex + ".json" });
		}
		while (_index.state == IndexInfo.State.InProgress) yield return null;
		if (_index.state == IndexInfo.State.Succeeded)
		{
			_index.BeginCheckAssetBundleStatus(null, null);
			while (_index.state == IndexInfo.State.InProgress) yield return null;
		}
		_starting = false;
		if (_index.state != IndexInfo.State.Succeeded)
		{
			Debug.LogError("EW3DownloadManager: the bundle index \"" + WorldIndex + "\" could not be fetched");
			_failed.AddRange(_queued);
			_queued.Clear();
			CheckWorlds();
			yield break;
		}
		while (_queued.Count > 0)
		{
			string bundle = _queued[0];
			_queued.RemoveAt(0);
			AssetBundleVersion version = null;
			foreach (AssetBundleVersion v in _index.assetBundleVersion)
			{
				if (v.name == bundle) version = v;
			}
			string url = version == null ? bundle : version.url;
			_downloads[bundle] = _index.AddNewDownload(bundle, _index.FormatAssetBundleURLs(new string[] { url }),
				version == null ? null : version.type, version == null ? null : version.hash, version == null ? 0 : version.size,
				ok => OnBundleDone(bundle, ok));
		}
	}

	private void OnBundleDone(string bundle, bool ok)
	{
		_downloads.Remove(bundle);
		if (!ok)
		{
			Debug.LogError("EW3DownloadManager: bundle " + bundle + " could not be downloaded");
			_failed.Add(bundle);
		}
		CheckWorlds();
	}

	// A world ends when none of its bundles is still waiting: downloaded if all arrived.
	private void CheckWorlds()
	{
		foreach (WorldBundlesData world in _worlds.ToArray())
		{
			bool waiting = false;
			bool failed = false;
			foreach (string bundle in world._bundles)
			{
				if (string.IsNullOrEmpty(bundle)) continue;
				if (_queued.Contains(bundle) || _downloads.ContainsKey(bundle)) waiting = true;
				else if (_failed.Contains(bundle) || !IsAssetBundleDownloaded(bundle)) failed = true;
			}
			if (waiting) continue;
			_worlds.Remove(world);
			if (failed) continue;
			PlayerPrefs.SetInt(WorldDownloadedKey + world._worldName, 1);
			PlayerPrefs.Save();
		}
	}

	private WorldBundlesData FindWorld(string worldName)
	{
		foreach (WorldBundlesData world in _worlds)
		{
			if (world._worldName == worldName) return world;
		}
		return null;
	}
}

/// <summary>The download progress panel: a console line for each world's progress and its end.</summary>
public class EW3DownloadManagerView : MonoBehaviour
{
	private static EW3DownloadManagerView _instance;
	private readonly List<WorldBundlesData> _registered = new List<WorldBundlesData>();
	// The last percent shown for each world, while the panel is up.
	private readonly Dictionary<string, int> _shown = new Dictionary<string, int>();
	private bool _showProgress;

	public static EW3DownloadManagerView Instance
	{
		get
		{
			if (_instance == null)
			{
				var go = new GameObject("EW3DownloadManagerView");
				DontDestroyOnLoad(go);
				_instance = go.AddComponent<EW3DownloadManagerView>();
			}
			return _instance;
		}
	}

	/// <summary>Follows the world's download, to tell when it ends.</summary>
	public void RegisterDownloadEvent(WorldBundlesData world)
	{
		if (world == null) return;
		foreach (WorldBundlesData w in _registered)
		{
			if (w._worldName == world._worldName) return;
		}
		_registered.Add(world);
	}

	/// <summary>Shows (or hides) the panel: while up, each world's progress by tenths, then its end.</summary>
	public void ShowDownloadProgress(bool show)
	{
		_showProgress = show;
		_shown.Clear();
		if (show && _registered.Count == 0) Debug.Log("Downloads: nothing is downloading");
		ShowProgress();
	}

	private void Update()
	{
		ShowProgress();
		foreach (WorldBundlesData world in _registered.ToArray())
		{
			if (EW3DownloadManager.Instance.IsDownloading(world._worldName)) continue;
			_registered.Remove(world);
			bool done = EW3DownloadManager.Instance.WorldWasDownloaded(world._worldName);
			Debug.Log(done ? "Download of " + world._worldName + " finished" : "Download of " + world._worldName + " failed");
		}
		// The panel closes once nothing is left to follow.
		if (_registered.Count == 0) _showProgress = false;
	}

	private void ShowProgress()
	{
		if (!_showProgress) return;
		foreach (WorldBundlesData world in _registered)
		{
			int percent = (int)(EW3DownloadManager.Instance.GetWorldProgress(world) * 10f) * 10;
			int last;
			if (_shown.TryGetValue(world._worldName, out last) && last == percent) continue;
			_shown[world._worldName] = percent;
			Debug.Log("Downloading " + world._worldName + ": " + percent + "%");
		}
	}
}
