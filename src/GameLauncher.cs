/*
 * Builds the objects the rest of the game looks up for its whole run. Awake makes each manager a
 * component on its own GameObject that survives scene loads, in a fixed order. It then gives the
 * raid-boss manager its bundle group and icon paths and hands the reward-hint view to UIViews.
 * Finally it starts the Android plugins and loads the character selection.
 */
using UnityEngine;

/// <summary>
/// The game's start: the component the first scene holds. It creates the managers on objects that
/// live for the whole game, loads the data and then the class selection.
/// </summary>
public class GameLauncher : MonoBehaviour
{
	/// <summary>
	/// Set in Awake; the launcher kept here is the last one to wake.
	/// </summary>
	public static GameLauncher instance;

	/// <summary>The asset that lists each world's bundles.</summary>
	public string _bundleConfigPath = "BundlesConfig";

	void Awake()
	{
		instance = this;
		// AddComponent runs a component's Awake at once, so each manager that sets its Instance in
		// Awake is reachable before the next line runs. GameManager is one such manager.
		CreateManager<UIManager>("UIManager");
		CreateManager<UIMessageBoxManager>("UIMessageBoxManager");
		CreateManager<DataManager>("DataManager");
		CreateManager<StoreDataManager>("StoreDataManager");
		CreateManager<PluginManager>("PluginManager");
		CreateManager<PlayerInfoManager>("PlayerInfoManager");
		CreateManager<GameManager>("GameManager");
		CreateManager<GluonManager>("GluonManager");
		CreateManager<ConnectManager>("ConnectManager");
		CreateManager<Zenmetor.Gameplay.ChatManager>("ChatManager");
		CreateManager<GluonCGSManager>("GluonCGSManager");
		CreateManager<KontagentManager>("KontagentManager");
		CreateManager<SoundManager>("SoundManager");
		CreateManager<BackKeyManager>("BackKeyManager");
		CreateManager<QuestManager>("QuestManager");
		CreateManager<AndroidAchievementsManager>("AndroidAchievementsManager");
		CreateManager<GuildManager>("GuildManager");
		CreateManager<GiftManager>("GiftManager");
		CreateManager<IAPManager>("IAPManager");
		CreateManager<FirstPayEventManager>("FirstPayEventManager");
		CreateManager<GameSettings>("GameSettings");
		CreateManager<TutorialTownManager>("TutorialTownManager");
		CreateManager<StarterDailyBonusManager>("StarterDailyBonusManager");
		CreateManager<TieredSpenderHcManager>("TieredSpenderHcManager");
		CreateManager<DailyBonusManager>("DailyBonusManager");
		CreateManager<GachaEventManager>("GachaEventManager");
		CreateManager<LiveOpsManager>("LiveOpsManager");
		CreateManager<LevelManager>("LevelManager");
		CreateManager<TowerManager>("TowerManager");
		CreateManager<MultiplayerDataManager>("MultiplayerDataManager");
		CreateManager<WorldMapController>("WorldMapController");
		CreateManager<EnergyManager>("EnergyManager");
		// These fields are set after AddComponent has already run the manager's Awake.
		RaidBossEventManager raidBoss = CreateManager<RaidBossEventManager>("RaidBossEventManager");
		raidBoss.bundleGroupNames = new[] { "raidboss" };
		raidBoss.npcIconAssetPath = "RaidBoss/Npc/";
		raidBoss.sceneIconAssetPath = "RaidBoss/Scene/";
		CreateManager<SoulStoreManager>("SoulStoreManager");
		CreateManager<PhotonManager>("PhotonManager");
		CreateManager<MatchPlayerManager>("MatchPlayerManager");
		CreateManager<LoadingManager>("LoadingManager");
		// CreateManager returns the added component, which UIViews.Fill receives directly.
		UIViews.Fill(CreateManager<UIRewardHint>("UIRewardHint"));
		AndroidPluginsManager.Instance.Initialize();
		AndroidGoogleGiftingManager.Instance.Initialize();
		// Comes last, once every manager exists.
		UIViews.LoadCharacterSelection();
	}

	/// <summary>
	/// T must be a Component so it can be added to the new GameObject.
	/// </summary>
	private static T CreateManager<T>(string name) where T : Component
	{
		var go = new GameObject(name);
		DontDestroyOnLoad(go);
		return go.AddComponent<T>();
	}
}
