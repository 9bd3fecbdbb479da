/*
 * Keeps a process-wide catalog of asset bundles read from a remote index and downloads them on
 * request. CheckIndex runs a coroutine that fetches the index, checks which bundles are already
 * stored locally, and appends one entry per new bundle name to a shared list. Every other query
 * and download call reads that list, so a check must succeed before any download can start.
 * Downloads are handed to the index object and tracked in a second list, whose progress Update
 * refreshes each frame. Results come back by bundle name through the given callbacks.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Text.RegularExpressions;
using UnityEngine;

public class DynamicContent : MonoBehaviour {

	/// <summary>
	/// Snapshot of one bundle's state; because it is a struct, every getter here returns a copy
	/// that does not change as a download advances.
	/// </summary>
	public struct AssetBundleInfo
	{
		public string assetBundleName;
		public long size;
		public int progress;
		public bool loaded;
		public bool updateToDate;
	}

	public delegate void void_callback_string(string param_str);
	public delegate void void_callback_string_bool(string param_str, bool param_bool);
	public delegate void void_callback_strings(string[] param_strs);

	/// <summary>
	/// Mutable per-bundle record kept in the shared list; info is a field, so its members are
	/// updated in place by the download callback and by Update.
	/// </summary>
	private class AssetBundleDownload
	{
		public AssetBundleInfo info;
		public string hash;
		public string[] URLs;
		public string type;
		public void_callback_string successCallback;
		public void_callback_string failCallback;
		public Zenmetor.AssetBundles.DownloadManager.Info downloadInfo;
	}

	private class Logger : LoggerSingleton<Logger>
	{
		public Logger()
		{
			LoggerSingleton<Logger>.SetLoggerName("App.DynmaicContent");
		}
	}

	/// <summary>
	/// Set while a check coroutine runs, so a second CheckIndex call waits each frame until the
	/// first finishes instead of overlapping it.
	/// </summary>
	private bool _busyChecking;
	/// <summary>
	/// Index from the last successful check; every new download is queued through it.
	/// </summary>
	private Zenmetor.AssetBundles.IndexInfo _indexInfo;
	private List<AssetBundleDownload> _assetBundles = new List<AssetBundleDownload>();
	private List<AssetBundleDownload> _assetBundlesDownloading = new List<AssetBundleDownload>();

	private static DynamicContent __inst = null;

	/// <summary>
	/// Created lazily on first use as a persistent GameObject, so callers need no scene setup and
	/// the catalog survives scene loads.
	/// </summary>
	private static DynamicContent instance
	{
		get
		{
			if(__inst == null)
			{
				var go = new GameObject("Dynamic Content");
				DontDestroyOnLoad(go);
				__inst = go.AddComponent<DynamicContent>();
			}
			return __inst;
		}
	}

	public static AssetBundleInfo GetAssetBundleInfo(string assetBundleName)
	{
		foreach(var download in instance._assetBundles)
		{
			if(download.info.assetBundleName == assetBundleName)
			{
				return download.info;
			}
		}
		// An unknown name gives the default struct: null name, size 0, progress 0 and both flags
		// false.
		return default(AssetBundleInfo);
	}

	public static void CheckIndex(string indexAddr, void_callback_string success, void_callback_string fail)
	{
		instance.StartCoroutine(instance.BeginCheckIndexStatus(indexAddr, success, fail));
	}

	private IEnumerator BeginCheckIndexStatus(string indexAddr, void_callback_string success, void_callback_string fail)
	{
		while(_busyChecking)
		{
			yield return null;
		}
		_busyChecking = true;

		var indexInfo = Zenmetor.AssetBundles.AssetBundles.GetOrCreateIndex(new string[] { indexAddr });
		// Polls once per frame until the index fetch leaves InProgress; the bundle status check
		// below then reuses the same state field.
		while(indexInfo.state == Zenmetor.AssetBundles.IndexInfo.State.InProgress)
		{
			yield return null;
		}

		var indexName = Path.GetFileNameWithoutExtension(indexAddr);
		// Both callbacks are empty; the outcome is read from state after polling instead.
		indexInfo.BeginCheckAssetBundleStatus(new Action<bool>(x => { }), new Action<Zenmetor.AssetBundles.IndexInfo.Error>(error => { }));
		while(indexInfo.state == Zenmetor.AssetBundles.IndexInfo.State.InProgress)
		{
			yield return null;
		}

		// On success one entry is appended per bundle in the index not listed yet; both callbacks
		// get the index file name without extension, e.g. "content" for "a/b/content.idx".
		if(indexInfo.state == Zenmetor.AssetBundles.IndexInfo.State.Succeeded)
		{
			_indexInfo = indexInfo;
			foreach(var abv in indexInfo.assetBundleVersion)
			{
				if(GetAssetBundleByName(abv.name) != null)
				{
					continue;
				}
				var abd = new AssetBundleDownload();
				abd.info = default(AssetBundleInfo);
				abd.info.assetBundleName = abv.name;
				abd.info.size = abv.size;
				abd.info.loaded = false;
				abd.info.progress = 0;
				// True when a local copy matches the hash, which decides whether the bundle later
				// counts as outdated or up to date.
				abd.info.updateToDate = Zenmetor.AssetBundles.IndexInfo.IsAssetBundleExistsLocally(new string[] { abv.url }, abv.hash);
				abd.type = abv.type;
				abd.hash = abv.hash;
				abd.URLs = _indexInfo.FormatAssetBundleURLs(new string[] { abv.url });
				_assetBundles.Add(abd);
			}
			if(success != null)
			{
				success(indexName);
			}
		}
		else if(fail != null)
		{
			fail(indexName);
		}
		_busyChecking = false;
	}

	public static void CheckAndDownloadAssetBundle(string assetBundleName, void_callback_string success, void_callback_string fail)
	{
		var download = instance.GetAssetBundleByName(assetBundleName);
		// A name not in the catalog is ignored without calling either callback.
		if(download != null)
		{
			instance.CheckAndDownloadAssetBundle(download, success, fail);
		}
	}

	public static void DownloadOutDatedAssetBundles(void_callback_string_bool success, void_callback_string fail)
	{
		var list = new List<AssetBundleDownload>();
		foreach(var download in instance._assetBundles)
		{
			if(!download.info.loaded && !download.info.updateToDate)
			{
				list.Add(download);
			}
		}
		DownloadList(list, success, fail);
	}

	public static void LoadUpToDateAssetBundles(void_callback_string_bool success, void_callback_string fail)
	{
		var list = new List<AssetBundleDownload>();
		foreach(var download in instance._assetBundles)
		{
			// Selects bundles that have a matching local copy but are not yet loaded; they go
			// through the same download path as outdated ones.
			if(!download.info.loaded && download.info.updateToDate)
			{
				list.Add(download);
			}
		}
		DownloadList(list, success, fail);
	}

	/// <summary>
	/// Starts every download in the list at once. Success reports true only for the list's final
	/// entry, which is not necessarily the one that finishes last. An empty list returns without
	/// calling either callback.
	/// </summary>
	private static void DownloadList(List<AssetBundleDownload> list, void_callback_string_bool success, void_callback_string fail)
	{
		if(list.Count == 0)
		{
			return;
		}

		void_callback_string failed = assetbundle =>
		{
			if(fail != null)
			{
				fail(assetbundle);
			}
		};

		for(int i = 0; i < list.Count - 1; i++)
		{
			instance.CheckAndDownloadAssetBundle(list[i], assetbundle =>
			{
				if(success != null)
				{
					success(assetbundle, false);
				}
			}, failed);
		}

		instance.CheckAndDownloadAssetBundle(list[list.Count - 1], assetbundle =>
		{
			if(success != null)
			{
				success(assetbundle, true);
			}
		}, failed);
	}

	public static AssetBundleInfo[] GetAssetBundlesByRegex(string regexFilter)
	{
		// A null or empty filter returns every bundle; otherwise IsMatch searches anywhere in the
		// name, so "ui" matches "menu_ui_atlas". An invalid pattern makes the Regex constructor
		// throw.
		var regex = string.IsNullOrEmpty(regexFilter) ? null : new Regex(regexFilter);
		var result = new List<AssetBundleInfo>();
		foreach(var download in instance._assetBundles)
		{
			if(regex == null)
			{
				result.Add(download.info);
			}
			else if(regex.IsMatch(download.info.assetBundleName))
			{
				result.Add(download.info);
			}
		}
		return result.ToArray();
	}

	public static AssetBundleInfo[] GetAssetBundlesUpToDate()
	{
		var result = new List<AssetBundleInfo>();
		foreach(var download in instance._assetBundles)
		{
			if(download.info.updateToDate)
			{
				result.Add(download.info);
			}
		}
		return result.ToArray();
	}

	private AssetBundleDownload GetAssetBundleByName(string assetbundleName)
	{
		foreach(var download in _assetBundles)
		{
			if(download.info.assetBundleName == assetbundleName)
			{
				return download;
			}
		}
		return null;
	}

	private void Update()
	{
		foreach(var download in _assetBundlesDownloading)
		{
			// Converts the 0–1 fraction to a percentage with truncation, e.g. 0.457 becomes 45.
			download.info.progress = (int)(download.downloadInfo.ReceivingProgress * 100f);
		}
	}

	private void CheckAndDownloadAssetBundle(AssetBundleDownload download, void_callback_string success, void_callback_string fail)
	{
		// Already loaded bundles report success at once without a new download.
		if(download.info.loaded)
		{
			if(success != null)
			{
				success(download.info.assetBundleName);
			}
		}
		else
		{
			download.downloadInfo = _indexInfo.AddNewDownload(download.info.assetBundleName, download.URLs, download.type, download.hash, download.info.size, new Action<bool>(isSuccess =>
			{
				if(isSuccess)
				{
					download.info.loaded = isSuccess;
					// Rechecked after the download, so the flag reflects the stored copy rather
					// than the value from the index check.
					download.info.updateToDate = Zenmetor.AssetBundles.IndexInfo.IsAssetBundleExistsLocally(download.URLs, download.hash);
					download.info.progress = 100;
					if(success != null)
					{
						success(download.info.assetBundleName);
					}
				}
				else
				{
					download.info.progress = 0;
					if(fail != null)
					{
						fail(download.info.assetBundleName);
					}
				}
				_assetBundlesDownloading.Remove(download);
			}));
			_assetBundlesDownloading.Add(download);
		}
	}

	public static string Config
	{
		get { return "live"; }
	}

	public static string BuildTag
	{
		get { return Zenmetor.UnityBuildSystem.BuildInfo.buildTag; }
	}

	public static string AssetBundleUploadTag
	{
		get { return Zenmetor.UnityBuildSystem.BuildInfo.assetbundleUploadTag; }
	}

	public static string Platform
	{
		get
		{
			// Platforms not matched below, such as the editor, return an empty string.
			var platform = string.Empty;
			switch(Application.platform)
			{
			case RuntimePlatform.Android:
				if(AJavaTools.Properties.IsBuildTStore())
				{
					platform = "tstore";
				}
				else if(AJavaTools.Properties.IsBuildAmazon())
				{
					platform = "amazon";
				}
				else
				{
					platform = "android";
				}
				break;
			case RuntimePlatform.IPhonePlayer:
				platform = "ios";
				break;
			case RuntimePlatform.OSXPlayer:
				platform = "mac";
				break;
			case RuntimePlatform.WindowsPlayer:
				platform = "win";
				break;
			}
			return platform;
		}
	}
}
