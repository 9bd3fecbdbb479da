/*
 * Holds endless-mode wave data parsed from nested ArrayList and Hashtable values, where numbers
 * arrive boxed as doubles, and runs a per-wave countdown in static state. ParseWaveData builds the
 * wave list, gives each wave a range of global enemy indices and zeroes the clock. BeginWave
 * starts a wave's clock, and UpdateEndlessTimer must be called each frame to advance it; on
 * timeout it kills the local player and opens the revive UI. ReadEnemyDataFromServer copies a
 * wave's stats and loot into an enemy's data. FinishWave stops the clock and checks achievements
 * based on the wave.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using UnityEngine;

/// <summary>
/// One wave holds its index, a time limit in seconds compared against accumulated frame time, its
/// enemy entries and an optional fourth value. InitWaveEnemyIndex fills in its begin and end
/// indices.
/// </summary>
public class EndlessWave
{
    public int _waveIndex;
    public int _finishTime;
    /// <summary>
    /// _beginIndex is inclusive and _endIndex exclusive, counted over all spawns of all waves in
    /// list order.
    /// </summary>
    public int _beginIndex;
    public int _endIndex;
	public int _vp;
    public List<EndlessEnemy> _enemys = new List<EndlessEnemy>();
    /// <summary>
    /// Expects an ArrayList of waveIndex, finishTime, enemies and an optional vp. Numbers must be
    /// boxed doubles, so they are unboxed as double and then truncated, turning 30.7 into 30. A
    /// null obj leaves the wave unchanged.
    /// </summary>
    public void ReadFrom(System.Object obj)
    {
        ArrayList arrWave = (ArrayList)obj;
        if(arrWave == null)
        {
            return;
        }

        _waveIndex = (int)(double)arrWave[0];
        _finishTime = (int)(double)arrWave[1];
        _enemys.Clear();
        ArrayList arrEnemys = (ArrayList)arrWave[2];
        foreach(System.Object objEnemy in arrEnemys)
        {
            EndlessEnemy enemy = new EndlessEnemy();
            enemy.ReadFrom(objEnemy);
            _enemys.Add(enemy);
        }
		
		// When the fourth element is absent, _vp keeps its previous value, which is 0 for a new
		// wave.
		if (arrWave.Count >= 4)
		{
			_vp = (int)(double)arrWave[3];
		}
    }
}

/// <summary>
/// One enemy kind in a wave: its id, its spawn count, its loot rewards, a positional attribute list
/// and a queue of loot sets.
/// </summary>
public class EndlessEnemy
{
    public string _enemyId;
    public int _count;
    public int _lootXp;
	public int _lootVp;
    public List<float> _attributes = new List<float>();
    public List<List<LootObjData>> _lootItemsList = new List<List<LootObjData>>();

    /// <summary>
    /// Expects id, count, lootXp, lootVp, a list of double attributes, and a list of Hashtables
    /// that map loot id to a double count.
    /// </summary>
    public void ReadFrom(System.Object obj)
    {
        ArrayList arrEnemies = (ArrayList)obj;
        if(arrEnemies == null)
        {
            return;
        }
        _enemyId = (string)arrEnemies[0];
        _count = (int)(double)arrEnemies[1];
        _lootXp = (int)(double)arrEnemies[2];
		_lootVp = (int)(double)arrEnemies[3];
        _attributes.Clear();
        ArrayList arrAttributes = (ArrayList)arrEnemies[4];
        foreach(System.Object objAtt in arrAttributes)
        {
            float att = (float)(double)objAtt;
            _attributes.Add(att);
        }
        _lootItemsList.Clear();
        ArrayList arrLootItemsList = (ArrayList)arrEnemies[5];
        foreach(System.Object objLootItems in arrLootItemsList)
        {
            Hashtable lootItems = (Hashtable)objLootItems;
            List<LootObjData> lootData = new List<LootObjData>();
            // Hashtable enumeration order is unspecified, so the order of items inside a loot set
            // may differ from the source.
            foreach(string lootId in lootItems.Keys)
            {
                LootObjData lootItem = new LootObjData();
                lootItem._lootId = lootId;
                lootItem._lootCount = (int)(double)lootItems[lootId];
                lootData.Add(lootItem);
            }
            _lootItemsList.Add(lootData);
        }
    }
}

public class EndlessLevel : MonoBehaviour
{
    public static List<EndlessWave> _waves = new List<EndlessWave>();

    public static bool _isContinue = false;
    public static bool _isEndlessLevel = false;
    /// <summary>
    /// Returns the wave's own _waveIndex, not _curIndex, and needs a non-empty _waves.
    /// </summary>
    public static int CurWaveIndex
    {
        get
        {
            return _waves[_curIndex]._waveIndex;
        }
    }
    public static EndlessWave CurWave
    {
        get
        {
            return _waves[_curIndex];
        }
    }
    public static bool _isTimeout = false;
    public static int _curIndex = 0;
    public static string _towerId = string.Empty;

    public static int _startWaveIndex = 1;
    /// <summary>
    /// Moves elapsed time back by 10 seconds, so RemainingTime grows by 10.
    /// </summary>
    public static void ReviveAddTime()
    {
        _timer -= 10;
    }

    /// <summary>
    /// Call after ParseWaveData. It starts the countdown for the wave at _curIndex with zero
    /// elapsed time.
    /// </summary>
    public static void BeginWave()
    {
        _state = 1;
        _finishTime = _waves[_curIndex]._finishTime;
        _timer = 0;
    }

    /// <summary>
    /// Stops the countdown. In endless mode it checks achievements against the current wave index,
    /// with one set for tower_0 and another for any other tower id.
    /// </summary>
    public static void FinishWave()
    {
        _state = 0;
        if(_isEndlessLevel)
        {
            if(_towerId == "tower_0")
            {
                AchievementManager.Instance.CheckAchievementByValue("EWARRIORS3_ACHIEVE_CHALLENGER_BRONZE", CurWaveIndex);
                AchievementManager.Instance.CheckAchievementByValue("EWARRIORS3_ACHIEVE_CHALLENGER_SILVER", CurWaveIndex);
                AchievementManager.Instance.CheckAchievementByValue("EWARRIORS3_ACHIEVE_CHALLENGER_GOLD", CurWaveIndex);
                AchievementManager.Instance.CheckAchievementByValue("EWARRIORS3_ACHIEVE_CHALLENGER_PLATINUM", CurWaveIndex);
            }
            else
            {
                AchievementManager.Instance.CheckAchievementByValue("EWARRIORS3_ACHIEVE_ELEMENTALIST_SILVER", CurWaveIndex);
                AchievementManager.Instance.CheckAchievementByValue("EWARRIORS3_ACHIEVE_ELEMENTALIST_GOLD", CurWaveIndex);
            }
        }
    }

    static float _finishTime = 0f; //结束时间
    static int _state = 0; //当前的无限杀戮状态, 0-没有杀戮, 1-杀戮中
    static float _timer = 0f; 
    /// <summary>
    /// While a wave runs, this adds frame time. Once RemainingTime reaches zero and the level is
    /// not already finished, it stops the wave, swaps HomeUI for the revive UI, deals the player's
    /// total HP as damage and flags the timeout.
    /// </summary>
    public static void UpdateEndlessTimer()
    {
        if(_state == 1)
        {
            _timer += Time.deltaTime;
            if(RemainingTime <= 0 && !LevelManager.Singleton.LevelFinishFlag)
            {
                _state = 0;
                UIManager.Instance.CloseUI("HomeUI");
                UIManager.Instance.OpenUI("BattleReviveUI", null);

                ActionController ac = ObjectManager.Instance.GetMyActionController();
                ac.ACReduceHP(ac.Data.TotalHp, true, false, false, false, true);

                _isTimeout = true;
            }
        }
    }


    /// <summary>
    /// The cast truncates toward zero. A finish time of 30 with timer 29.4 gives (int)0.6 = 0, so
    /// the timeout fires then.
    /// </summary>
    public static int RemainingTime
    {
        get
        {
            return (int)(_finishTime - _timer);
        }
    }

    /// <summary>
    /// Replaces all waves; a null obj leaves the list empty and the other state untouched.
    /// Otherwise it returns to the first wave, recomputes enemy index ranges and zeroes the clock.
    /// </summary>
    public static void ParseWaveData(System.Object obj)
    {
        _waves.Clear();
        ArrayList _waveArr = (ArrayList)obj;
        if(_waveArr == null)
        {
            return;
        }

        foreach(System.Object objWave in _waveArr)
        {
            EndlessWave wave = new EndlessWave();
            wave.ReadFrom(objWave);
            _waves.Add(wave);
        }

        _curIndex = 0;

        InitWaveEnemyIndex();

        _finishTime = 0;
        _timer = 0;
    }

    /// <summary>
    /// Numbers spawns consecutively across waves. If wave A has counts 2 and 3 and wave B has count
    /// 4, A gets 0 to 5 and B gets 5 to 9.
    /// </summary>
    private static void InitWaveEnemyIndex()
    {
        int enemyIndex = 0;
        foreach(EndlessWave wave in _waves)
        {
            wave._beginIndex = enemyIndex;
            foreach(EndlessEnemy enemy in wave._enemys)
            {
                for(int i = 0; i < enemy._count; ++i)
                {
                    enemyIndex++;
                }
            }
            wave._endIndex = enemyIndex;
        }
    }

    /// <summary>
    /// Uses the first entry whose id matches and overwrites the loot and stats of data; with no
    /// match, data is unchanged.
    /// </summary>
    public static void ReadEnemyDataFromWave(AcData data, EndlessWave wave)
    {
        foreach(EndlessEnemy enemy in wave._enemys)
        {
            if(enemy._enemyId == data._id)
            {
                data.LootXp = enemy._lootXp;
				data._lootVp = enemy._lootVp;
                data._lootItems.Clear();

                if(enemy._lootItemsList.Count > 0)
                {
                    // Each call consumes the front loot set, so repeated enemies of one id get
                    // successive sets. Once the sets run out, loot stays cleared.
                    List<LootObjData> items = enemy._lootItemsList[0];
                    foreach(LootObjData item in items)
                    {
                        // Non-money items are split into single entries, so a count of 3 becomes
                        // three entries of 1. Money stays as one entry holding the full amount.
                        if(item._lootId != "money")
                        {
                            for(int i = 0; i < item._lootCount; ++i)
                            {
                                LootObjData tempItem = new LootObjData();
                                tempItem._lootId = item._lootId;
                                tempItem._lootCount = 1;
                                data._lootItems.Add(tempItem);
                            }
                        }
                        else
                        {
                            LootObjData tempItem = new LootObjData();
                            tempItem._lootId = item._lootId;
                            tempItem._lootCount = item._lootCount;
                            data._lootItems.Add(tempItem);
                        }
                    }
                    enemy._lootItemsList.RemoveAt(0);
                }

                // Attributes are positional: speed, HP, damage and resist pairs for physical, ice,
                // fire, thunder and poison, then crit rate, crit damage and threshold. Fewer than
                // 15 values throws.
                data._speed = enemy._attributes[0];
                data.HitPoint = (int)enemy._attributes[1];
                data._physicalDamage = enemy._attributes[2];
                data._physicalResist = enemy._attributes[3];
                data._iceDamage = enemy._attributes[4];
                data._iceResist = enemy._attributes[5];
                data._fireDamage = enemy._attributes[6];
                data._fireResist = enemy._attributes[7];
                data._thunderDamage = enemy._attributes[8];
                data._thunderResist = enemy._attributes[9];
                data._poisonDamage = enemy._attributes[10];
                data._poisonResist = enemy._attributes[11];
                data._critRate = enemy._attributes[12];
                data._critDamage = enemy._attributes[13];
                data._thresholdMax = (int)enemy._attributes[14];
                break;
            }
        }
    }

    /// <summary>
    /// Applies every wave with a matching index, not just the first. Each match consumes a loot
    /// set, and the last match's data is kept.
    /// </summary>
    public static void ReadEnemyDataFromServer(AcData data, int waveIndex)
    {
        foreach(EndlessWave wave in _waves)
        {
            if(wave._waveIndex == waveIndex)
            {
                ReadEnemyDataFromWave(data, wave);
            }
        }
    }

    /// <summary>
    /// With an empty list, _curIndex becomes -1.
    /// </summary>
    public static void JumpToWaveEnd()
    {
        _curIndex = _waves.Count - 1;
    }
}
