/*
 * Holds plain data for a raid boss event. RaidBossEventInfo carries event-wide values, a list of
 * RaidBossInfo entries and three SimpleTimer instances, while RaidBossPlayerInfo and
 * RaidBossBuffData hold per-player rank rows and stat multipliers. Nothing here loads or computes
 * values; callers fill the public fields. IsActive reports true only once dataValid is set and
 * while the event timer reports valid.
 */
using UnityEngine;
using System.Collections.Generic;

public class RaidBossEventInfo
{
	public string ID;
	public string name;
	public string lbName;

	public int defeatBossCount;
	public int totalBossCount;

	public long myRank;
	public int mySS;

	public int CDCost;
	public int buffCost;
	public float buffBonus;

	public List<RaidBossInfo> listBossInfo;
	public bool dataValid;

	public SimpleTimer eventTimer;
	public SimpleTimer breakTimer;
	public SimpleTimer CDTimer;

	/// <summary>
	/// Creates the list and all three timers up front, so a fresh instance has no null list or
	/// timer for IsActive or Init to touch.
	/// </summary>
	public RaidBossEventInfo()
	{
		listBossInfo = new List<RaidBossInfo>();

		eventTimer = new SimpleTimer();
		breakTimer = new SimpleTimer();
		CDTimer = new SimpleTimer();
	}

	public bool IsActive
	{
		get
		{
			// Active needs both: data loaded and a running event timer.
			return dataValid && eventTimer.IsValid;
		}
	}

	/// <summary>
	/// Leaves dataValid true and resets the event and break timers; CDTimer is not touched here.
	/// </summary>
	public void Init()
	{
		dataValid = false;
		dataValid = true;

		eventTimer.Init();
		breakTimer.Init();
	}
}

public class RaidBossInfo
{
	public string ID;
	public string name;
	public int recommendGS;
	public int rewardAmount;
	public string sceneTxtrPath;
	public string bossTxtrPath;
	public string levelID;

	public float timeLimit;
	public int minLevel;
	public int maxLevel;
	public int count;

	/// <summary>
	/// Neither constructor sets this, so it stays false unless other code assigns it.
	/// </summary>
	public bool lvRcmmd;

	public RaidBossInfo()
	{
	}
	public RaidBossInfo(
		string ID,
		string name,
		int recommendGS,
		int rewardAmount,
		string sceneTxtrPath,
		string bossTxtrPath,
		string levelID,
		float timeLimit,
		int minLevel,
		int maxLevel,
		int count
		)
	{
		this.ID = ID;
		this.name = name;
		this.recommendGS = recommendGS;
		this.rewardAmount = rewardAmount;
		this.sceneTxtrPath = sceneTxtrPath;
		this.bossTxtrPath = bossTxtrPath;
		this.levelID = levelID;

		this.timeLimit = timeLimit;
		this.minLevel = minLevel;
		this.maxLevel = maxLevel;
		this.count = count;
	}
}

/// <summary>
/// One ranking row, pairing a rank with an SSCount in the same types as myRank and mySS on the
/// event.
/// </summary>
public class RaidBossPlayerInfo
{
	public string ID;
	public string name;
	public long rank;
	public int SSCount;

	public RaidBossPlayerInfo()
	{

	}

	public RaidBossPlayerInfo(
		string ID,
		string name,
		long rank,
		int SSCount)
	{
		this.ID = ID;
		this.name = name;
		this.rank = rank;
		this.SSCount = SSCount;
	}
}

/// <summary>
/// The parameterless constructor keeps useBuff false and every factor at 1; the full one takes
/// twelve factors: gear, level, passive and total for each of hp, attack and defense.
/// </summary>
public class RaidBossBuffData
{
	public bool useBuff = false;
	public float hpGearFactor = 1f;
	public float hpLevelFactor = 1f;
	public float hpPassiveFactor = 1f;
	public float hpTotalFactor = 1f;
	public float attackGearFactor = 1f;
	public float attackLevelFactor = 1f;
	public float attackPassiveFactor = 1f;
	public float attackTotalFactor = 1f;
	public float defenseGearFactor = 1f;
	public float defenseLevelFactor = 1f;
	public float defensePassiveFactor = 1f;
	public float defenseTotalFactor = 1f;

	public RaidBossBuffData()
	{
	}
	public RaidBossBuffData(
		float hpGearFactor,
		float hpLevelFactor,
		float hpPassiveFactor,
		float hpTotalFactor,
		float attackGearFactor,
		float attackLevelFactor,
		float attackPassiveFactor,
		float attackTotalFactor,
		float defenseGearFactor,
		float defenseLevelFactor,
		float defensePassiveFactor,
		float defenseTotalFactor)
	{
		// Turns the buff on whatever factors are passed, even if every one is 1.
		useBuff = true;
		this.hpGearFactor = hpGearFactor;
		this.hpLevelFactor = hpLevelFactor;
		this.hpPassiveFactor = hpPassiveFactor;
		this.hpTotalFactor = hpTotalFactor;
		this.attackGearFactor = attackGearFactor;
		this.attackLevelFactor = attackLevelFactor;
		this.attackPassiveFactor = attackPassiveFactor;
		this.attackTotalFactor = attackTotalFactor;
		this.defenseGearFactor = defenseGearFactor;
		this.defenseLevelFactor = defenseLevelFactor;
		this.defensePassiveFactor = defensePassiveFactor;
		this.defenseTotalFactor = defenseTotalFactor;
	}
}
