/*
 * Per-level settings asset. Each LevelData describes a level's scene, text keys, unlock and
 * suggested levels, enemies, world links, score times and chests. LevelConfig's lookups scan
 * _levels in order for the first entry whose _level equals the given name exactly.
 */
using UnityEngine;
using System.Collections.Generic;

[System.Serializable]
public class ChestInfo
{
	public string _id;
	
	public string _transformName;
	
	public int _count;

    public string _prefabPath;
}

[System.Serializable]
public class LevelData
{
	public string _level;
	
	public string _sceneName;
	
	public string _levelNameIDS;
	
	public string _levelDescIDS;
	
	public bool _available = true;

    public string _levelLoadingBGTexture;

    public List<string> _levelTips = new List<string>();
	
	public CameraController.CameraMode _cameraMode;

    public int _unlockLevel = 1;
    
    public int _suggestLevel = 1;
	
	public int _triggerID;
	
	public LevelEnemyConfig _enemies;
	
	public string _worldName;

    public string _nextWorldName;

    /// <summary>
    /// Empty by default; GetPrelevel returns it unchanged, so empty means a level with no
    /// predecessor.
    /// </summary>
    public string _preLevel = string.Empty;

    public int _missionId;

    public int _timeOfMinScore = 200; //此三颗星时间
    public int _timeOfMaxScore = 100; //一颗星时间

    public ChestInfo[] _chestInfos;
    public string _largeChest;
    public string _largeChestPrefab;
}

/// <summary>
/// 地编
/// </summary>
public class LevelConfig : ScriptableObject
{
	public LevelData[] _levels;
	
	
	/// <summary>
	/// Linear scan where the first match wins; returns null when no level has that name.
	/// </summary>
	public LevelEnemyConfig GetEnemyConfig(string levelName)
	{
		foreach (LevelData l in _levels)
		{
			if (levelName == l._level)
			{
				return l._enemies;
			}
		}
		
		return null;
	}

    public string GetLevelLoadingBGTexture(string levelName)
    {
        foreach (LevelData l in _levels)
        {
            if (levelName == l._level)
            {
                return l._levelLoadingBGTexture;
            }
        }

        return null;
    }

    /// <summary>
    /// Same scan as the other lookups but returns the whole entry, or null for an unknown name.
    /// </summary>
    public LevelData GetLevelData(string levelName)
    {
        foreach (LevelData l in _levels)
        {
            if (levelName == l._level)
            {
                return l;
            }
        }

        return null;
    }
    
    /// <summary>
    /// Null here means the name is unknown, unlike the empty string of a level with no predecessor.
    /// </summary>
    public string GetPrelevel(string levelName)
    {
        foreach (LevelData l in _levels)
        {
            if (levelName == l._level)
            {
                return l._preLevel;
            }
        }

        return null;
    }
}
