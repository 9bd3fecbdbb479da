using UnityEngine;

/// <summary>The tally of the battle being played: what it has cost so far.</summary>
public class BattleSummary : MonoBehaviour
{
	public static BattleSummary Instance { get; private set; }

	/// <summary>Hard currency spent in this battle.</summary>
	public int HcCost;
	/// <summary>Health and mana potions used in this battle.</summary>
	public int HpCost;
	public int MpCost;
	/// <summary>Whether the level was won; set when the battle has ended.</summary>
	public bool IsFinish;
	/// <summary>Whether the tower run reached a checkpoint the player had not reached before.</summary>
	public bool NewCheckpointReached;

	private float _timeConsumed;

	/// <summary>The whole seconds the level has been played, until it ended.</summary>
	public int TimeConsumed
	{
		get { return (int)_timeConsumed; }
	}

	/// <summary>The grade the time played earns in the level (one star for a level without times, such as a tower).</summary>
	public LEVEL_RANK LevelRank
	{
		get
		{
			LevelData level = LevelManager.Singleton.GetCurrentLevelData();
			if (level == null || TimeConsumed > level._timeOfMinScore)
			{
				return LEVEL_RANK.ONE_STAR;
			}
			return TimeConsumed > level._timeOfMaxScore ? LEVEL_RANK.TWO_STARS : LEVEL_RANK.THREE_STARS;
		}
	}

	/// <summary>
	/// The time that decides the rank in the level, as the summary shows it: within _timeOfMaxScore
	/// for three stars, within _timeOfMinScore for two, more than that for one.
	/// </summary>
	public string ScoreTime(LEVEL_RANK rank)
	{
		LevelData level = LevelManager.Singleton.GetCurrentLevelData();
		if (level == null)
		{
			return "--:--";
		}
		return UIUtils.GetBattleTimerString(rank == LEVEL_RANK.THREE_STARS ? level._timeOfMaxScore : level._timeOfMinScore);
	}

	/// <summary>The rank a passed level's state stands for (PSSSED and up, in LEVEL_RANK's order).</summary>
	public static LEVEL_RANK ChangeToLeveRank(EW_LEVEL_STATE state)
	{
		return (LEVEL_RANK)Mathf.Clamp(state - EW_LEVEL_STATE.PSSSED, (int)LEVEL_RANK.ONE_STAR, (int)LEVEL_RANK.THREE_STARS);
	}

	/// <summary>The state that records a pass at the rank.</summary>
	public static EW_LEVEL_STATE ChangeToLevelState(LEVEL_RANK rank)
	{
		return EW_LEVEL_STATE.PSSSED + (int)rank;
	}

	/// <summary>
	/// The end of the level, as the battle tells it (won or not): the clock stops and the level is
	/// finished. A won level of the config is recorded at its rank, and its summary ("BattleSummary")
	/// opens; a lost one goes back to the town. A tower run (always ending with its summary) first
	/// tells the server the farthest wave cleared: the current wave when won, the one before when not;
	/// the summary then shows a new checkpoint with its reward. The waves cleared give their vp while
	/// a tournament runs.
	/// </summary>
	public void FinishLevel(bool win)
	{
		if (LevelManager.Singleton.LevelFinishFlag)
		{
			return;
		}
		IsFinish = win;
		LevelManager.Singleton.LevelFinishFlag = true;
		GameManager.Instance.CurrentStep = GameManager.EW_GAME_STEPS.GAME_BATTLE_END;
		if (RaidBossEventManager.Instance.IsRaidBoss)
		{
			// A raid boss fight ends on the server, whose answer opens its summary; lost, the hero died.
			if (!win)
			{
				RaidBossEventManager.Instance.FailReason = RAIDBOSS_FAILREASON.KILLED;
			}
			RaidBossEventManager.Instance.FinishRaidBossBattle(win);
			return;
		}
		TournamentManager.Instance.FinishLevelVp = 0;
		if (EndlessLevel._isEndlessLevel)
		{
			int cleared = EndlessLevel._waves.Count == 0 ? 0 : (win ? EndlessLevel.CurWaveIndex : EndlessLevel.CurWaveIndex - 1);
			if (TournamentManager.IsTournamentOpen(TournamentTypes.Normal))
			{
				foreach (EndlessWave wave in EndlessLevel._waves)
				{
					if (wave._waveIndex <= cleared)
					{
						TournamentManager.Instance.FinishLevelVp += wave._vp;
					}
				}
			}
			TowerManager.Instance.FinishTower(EndlessLevel._towerId, cleared, delegate(bool newCheckpoint)
			{
				NewCheckpointReached = newCheckpoint;
				UIManager.Instance.OpenUI("BattleSummary");
			});
			return;
		}
		LevelData level = LevelManager.Singleton.GetCurrentLevelData();
		if (!win || level == null)
		{
			LevelManager.Singleton.ExitLevel();
			return;
		}
		PlayerInfoManager.Singleton.AccountProfile.CurPlayerProfile.SetLevelState(level._level, LevelManager.Singleton.CurrentDifficultyLevel, ChangeToLevelState(LevelRank));
		// A class that passed a level is played: the next start's selection shows it.
		PlayerInfoManager.Singleton.AccountProfile.CurPlayerProfile._used = true;
		LevelManager.Singleton.SetLevelFinished(level._level);
		PlayerInfoManager.Singleton.SaveGameData();
		UIManager.Instance.OpenUI("BattleSummary");
	}

	void Awake()
	{
		Instance = this;
	}

	void Start()
	{
		// A raid boss fight begins once the server has started it, and its time counts from then.
		if (RaidBossEventManager.Instance.IsRaidBoss)
		{
			RaidBossEventManager.Instance.OnEnterRaidBossBattleCGS = OnRaidBossBattleEntered;
			RaidBossEventManager.Instance.OnFinishRaidBossBattleCGS = OnRaidBossBattleFinished;
			RaidBossEventManager.Instance.EnterRaidBossBattle();
		}
	}

	void Update()
	{
		if (!LevelManager.Singleton.LevelFinishFlag)
		{
			_timeConsumed += Time.deltaTime;
		}
		if (RaidBossEventManager.Instance.IsRaidBoss)
		{
			RaidBossEventManager.Instance.UpdateBattleTimer();
		}
	}

	/// <summary>The raid boss fight's time ran out before the boss fell: the fight is lost.</summary>
	public void OnRaidBossTimeOut()
	{
		RaidBossEventManager.Instance.FinishRaidBossBattle(false);
	}

	// The server started the fight, or it did not, and the player goes back to the town.
	private void OnRaidBossBattleEntered(bool started)
	{
		if (started)
		{
			RaidBossEventManager.Instance.StartTimer();
		}
		else
		{
			LevelManager.Singleton.ExitLevel();
		}
	}

	// The server took the fight's result (a refusal shows its error, whose OK leaves the level): the
	// battle is over and its summary shows; back in the town the boss picker opens again.
	private void OnRaidBossBattleFinished(bool taken)
	{
		if (!taken)
		{
			return;
		}
		IsFinish = RaidBossEventManager.Instance.BattleWin;
		RaidBossEventManager.Instance.TimerCounting = false;
		RaidBossEventManager.Instance.ReturnFromRaidBoss = true;
		LevelManager.Singleton.LevelFinishFlag = true;
		GameManager.Instance.CurrentStep = GameManager.EW_GAME_STEPS.GAME_BATTLE_END;
		UIManager.Instance.OpenUI("UIRaidBossBattleSummary");
	}
}
