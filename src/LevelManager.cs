using UnityEngine;

/// <summary>
/// The game's levels: their config (Resources/LevelConfig), whether their world's bundles are here
/// (downloading them when not), the levels the player has finished, and the gacha tip the town pops
/// once a day.
/// </summary>
public class LevelManager : MonoBehaviour
{
	private const string FINISHED_KEY = "LevelFinished_";
	private const string GACHA_HIT2_DAY_KEY = "GachaHit2Day";

	public static LevelManager Singleton { get; private set; }

	/// <summary>Set when the player comes back to the town from the tutorial level.</summary>
	public bool _fromTutorialLevel;

	private LevelConfig _levelsConfig;
	private BundlesConfig _bundlesConfig;

	void Awake()
	{
		Singleton = this;
	}

	public LevelConfig LevelsConfig
	{
		get
		{
			if (_levelsConfig == null)
			{
				_levelsConfig = Resources.Load<LevelConfig>("LevelConfig");
			}
			return _levelsConfig;
		}
	}

	/// <summary>
	/// Whether the world's bundles are all here. When they are not, their download starts (followed
	/// by the download progress panel). A world that has no bundles comes with the game.
	/// </summary>
	public bool CheckDownloadByWorld(string worldName)
	{
		if (_bundlesConfig == null)
		{
			_bundlesConfig = Resources.Load<BundlesConfig>("BundlesConfig");
		}
		WorldBundlesData world = _bundlesConfig.GetBundlesByWorld(worldName);
		if (world == null || EW3DownloadManager.Instance.WorldWasDownloaded(worldName))
		{
			return true;
		}
		bool ready = true;
		foreach (string bundle in world._bundles)
		{
			if (!string.IsNullOrEmpty(bundle) && !EW3DownloadManager.Instance.IsAssetBundleDownloaded(bundle))
			{
				ready = false;
			}
		}
		if (!ready)
		{
			EW3DownloadManager.Instance.AddNewDownload(world);
			EW3DownloadManagerView.Instance.RegisterDownloadEvent(world);
		}
		return ready;
	}

	/// <summary>
	/// Whether the level may be entered at the difficulty: its world is here. When it is not, its
	/// download starts and the download progress panel shows.
	/// </summary>
	public bool CheckDownloadAndEnterLevel(string levelName, int difficultyLevel)
	{
		LevelData level = LevelsConfig.GetLevelData(levelName);
		if (level == null || CheckDownloadByWorld(level._worldName))
		{
			return true;
		}
		EW3DownloadManagerView.Instance.ShowDownloadProgress(true);
		return false;
	}

	/// <summary>Whether the player has finished the level (kept on this device).</summary>
	public bool CheckLevelFinished(string levelName)
	{
		return PlayerPrefs.GetInt(FINISHED_KEY + levelName, 0) == 1;
	}

	/// <summary>Whether the town's gacha tip has not popped up yet on the server's day.</summary>
	public bool ChecNeedPopupkGachaHit2()
	{
		return PlayerPrefs.GetString(GACHA_HIT2_DAY_KEY, string.Empty) != Today();
	}

	/// <summary>Records that the gacha tip popped up today.</summary>
	public void SaveGachaHit2()
	{
		PlayerPrefs.SetString(GACHA_HIT2_DAY_KEY, Today());
		PlayerPrefs.Save();
	}

	private static string Today()
	{
		return GluonManager.Instance.serverTime.ToString("yyyy-MM-dd");
	}
}
