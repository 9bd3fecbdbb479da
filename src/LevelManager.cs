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

	/// <summary>Set once the level being played has ended, won or lost.</summary>
	public bool LevelFinishFlag;

	/// <summary>The enemies the server gave the level being played, as a wave (empty when it gave none).</summary>
	public EndlessWave _enemyDataFromServer = new EndlessWave();

	/// <summary>What each level may drop at each difficulty (Resources/LevelLootData).</summary>
	public LevelLootDataList _levelLootData;

	/// <summary>Whether the level screen opens on the loot it may drop (else on its shop): the global config's "level_loot_preview_switch".</summary>
	public bool _levelLootPreviewEnabled;

	/// <summary>Whether a missing material's buy panel offers to go to the level that drops it: the global config's "item_to_loot_level_switch".</summary>
	public bool _ItemToLootLevelEnabled;

	private LevelConfig _levelsConfig;
	private readonly System.Collections.Generic.Dictionary<int, LevelConfig> _difficultyConfigs = new System.Collections.Generic.Dictionary<int, LevelConfig>();
	private BundlesConfig _bundlesConfig;
	private string _currentLevelName;
	private GameObject _battle;
	private int _battleCounter;

	void Awake()
	{
		Singleton = this;
		_levelLootData = Resources.Load<LevelLootDataList>("LevelLootData") ?? ScriptableObject.CreateInstance<LevelLootDataList>();
		_levelLootPreviewEnabled = System.Convert.ToInt32(DataManager.Instance.CurGlobalConfig.getConfig("level_loot_preview_switch") ?? 0) == 1;
		_ItemToLootLevelEnabled = System.Convert.ToInt32(DataManager.Instance.CurGlobalConfig.getConfig("item_to_loot_level_switch") ?? 0) == 1;
	}

	/// <summary>What the level may drop at the difficulty, or null when the data tells nothing.</summary>
	public LevelLootData GetLevelLootData(string levelName, int difficulty)
	{
		LevelLootData data;
		return _levelLootData.dataDict.TryGetValue(LevelLootDataList.Key(levelName, difficulty), out data) ? data : null;
	}

	/// <summary>
	/// The levels' config at the difficulty (names and suggested levels may differ by difficulty):
	/// Resources/LevelConfig_N for difficulty N, else the default one.
	/// </summary>
	public LevelConfig LoadLevelConfigData(int difficulty)
	{
		LevelConfig config;
		if (!_difficultyConfigs.TryGetValue(difficulty, out config))
		{
			config = Resources.Load<LevelConfig>("LevelConfig_" + difficulty);
			_difficultyConfigs[difficulty] = config;
		}
		return config ?? LevelsConfig;
	}

	/// <summary>Records that the player has finished the level (kept on this device).</summary>
	public void SetLevelFinished(string levelName)
	{
		PlayerPrefs.SetInt(FINISHED_KEY + levelName, 1);
		PlayerPrefs.Save();
	}

	/// <summary>The difficulty (0 the first) of the level being played.</summary>
	public int CurrentDifficultyLevel { get; private set; }

	/// <summary>
	/// Loads the level at the difficulty, as its scene replaces the town's: the open screens close,
	/// the game steps into the battle, and the battle begins with a fresh BattleSummary tally. A tower
	/// entry or a level of the config begins on the server, which takes its energy (a tower's waves
	/// come from it); when it refuses, its error shows and the player is back in the town.
	/// </summary>
	public void LoadLevelWithRandomConfig(string levelName, int difficultyLevel)
	{
		_currentLevelName = levelName;
		CurrentDifficultyLevel = difficultyLevel;
		LevelFinishFlag = false;
		_enemyDataFromServer = new EndlessWave();
		CloseScreens();
		GameManager.Instance.CurrentStep = GameManager.EW_GAME_STEPS.GAME_BATTLE;
		_battleCounter++;
		_battle = new GameObject("Battle");
		_battle.AddComponent<BattleSummary>();
		// The battle scene's managers: its characters, input, commands and messages.
		_battle.AddComponent<ObjectManager>();
		_battle.AddComponent<InputManager>();
		_battle.AddComponent<CommandManager>();
		_battle.AddComponent<MessageController>();
		StartOnServer(levelName, difficultyLevel);
	}

	// A tower entry, or a level of the config, begins on the server, which takes its energy (and
	// hands out a tower's waves); when it refuses, its error shows and the player is back in the town.
	private void StartOnServer(string levelName, int difficultyLevel)
	{
		if (EndlessLevel._isEndlessLevel)
		{
			TowerManager.Instance.EnterTowerLevel(levelName, EndlessLevel._startWaveIndex, OnStartedOnServer);
		}
		else if (!RaidBossEventManager.Instance.IsRaidBoss && LevelsConfig.GetLevelData(levelName) != null)
		{
			EnergyManager.Instance.StartLevel(levelName, difficultyLevel, OnStartedOnServer);
		}
	}

	private void OnStartedOnServer(bool started)
	{
		if (!started)
		{
			ExitLevel();
		}
	}

	/// <summary>
	/// Loads the PvP level for the match's players, as its scene replaces the one before (the lobby's,
	/// or the last game's): the open screens close, the game steps into the battle, and the level's
	/// object holds the game's PvPBattleSummary tally, its triggers, its summary scene
	/// (PVPLevelLightInfo: shown behind the summary, with the place the winner stands) and a hero for
	/// each player ("Hero0", ...).
	/// </summary>
	public void LoadPvPLevel(string levelName, int playerCount)
	{
		_currentLevelName = levelName;
		CurrentDifficultyLevel = 0;
		LevelFinishFlag = false;
		CloseScreens();
		if (_battle != null)
		{
			Destroy(_battle);
		}
		GameManager.Instance.CurrentStep = GameManager.EW_GAME_STEPS.GAME_BATTLE;
		_battleCounter++;
		_battle = new GameObject(levelName);
		_battle.SetActive(false);
		_battle.AddComponent<TriggerManager>();
		PVPLevelLightInfo light = _battle.AddComponent<PVPLevelLightInfo>();
		light._summaryScene = new GameObject("SummaryScene");
		light._summaryScene.transform.parent = _battle.transform;
		light._summaryScene.SetActive(false);
		light._heroPos = new GameObject("HeroPos").transform;
		light._heroPos.parent = light._summaryScene.transform;
		for (int i = 0; i < playerCount; i++)
		{
			new GameObject("Hero" + i).transform.parent = _battle.transform;
		}
		_battle.AddComponent<PvPBattleSummary>();
		_battle.SetActive(true);
	}

	/// <summary>Takes the player's hero out of the level (as the summary does with every hero).</summary>
	public void DeactiveHero(int playerIndex)
	{
		Transform hero = _battle == null ? null : _battle.transform.Find("Hero" + playerIndex);
		if (hero != null)
		{
			hero.gameObject.SetActive(false);
		}
	}

	/// <summary>Drops the objects the last game left in its level, its heroes, before another game.</summary>
	public void CleanAllCache()
	{
		if (_battle == null)
		{
			return;
		}
		foreach (Transform child in _battle.transform)
		{
			if (child.name.StartsWith("Hero"))
			{
				Destroy(child.gameObject);
			}
		}
	}

	/// <summary>Starts the count of battles entered (one each level load) again, as a summary does.</summary>
	public void ClearBattleCounter()
	{
		_battleCounter = 0;
	}

	/// <summary>The data of the level being played, or null.</summary>
	public LevelData GetCurrentLevelData()
	{
		return LevelsConfig.GetLevelData(_currentLevelName);
	}

	/// <summary>Tells analytics that the battle of the level being played has begun.</summary>
	public void SendBattleStartLog()
	{
		LevelData level = GetCurrentLevelData();
		KontagentManager.Instance.TrackMission("MISSION_STARTED", KontagentManager.Instance.MissionDifficulty(CurrentDifficultyLevel), "Start", level._level, level._missionId);
	}

	/// <summary>Reads the levels' config from its data file (Resources/LevelConfig) afresh.</summary>
	public void LoadDefaultLevelConfig()
	{
		_levelsConfig = Resources.Load<LevelConfig>("LevelConfig");
	}

	/// <summary>Goes to the town, as its scene replaces the one before: the open screens close and the town opens.</summary>
	public void BeginEnterTown()
	{
		CloseScreens();
		UIManager.Instance.OpenUI("TownHome");
	}

	/// <summary>Leaves the level for the town: the battle ends, its screens close and the town opens.</summary>
	public void ExitLevel()
	{
		if (_battle != null)
		{
			Destroy(_battle);
			_battle = null;
		}
		CloseScreens();
		UIManager.Instance.OpenUI("TownHome");
	}

	private static void CloseScreens()
	{
		// The class selection's scene is left with its screens.
		if (CharacterSelector.Instance)
		{
			Destroy(CharacterSelector.Instance.gameObject);
		}
		foreach (GameObject ui in UIManager.Instance.OpenedUIs)
		{
			UIManager.Instance.CloseUI(ui.name);
		}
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

	/// <summary>The level's state on the world map: the current class's, at the first difficulty.</summary>
	public EW_LEVEL_STATE GetLevelState(string levelName)
	{
		return PlayerInfoManager.Singleton.AccountProfile.CurPlayerProfile.GetLevelState(levelName, 0);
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
