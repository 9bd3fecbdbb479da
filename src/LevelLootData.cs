using UnityEngine;
using System;
using System.Collections.Generic;

/// <summary>One item a level may drop at a difficulty, and how many of it.</summary>
[Serializable]
public class LevelLootItemData
{
	public string itemID;
	public int itemCount = 1;

	/// <summary>The item's data, or null for an id the item list does not hold.</summary>
	public ItemData itemData
	{
		get { return DataManager.Instance.GetItemData(itemID); }
	}

	/// <summary>Whether the item exists in the item list, so it can be shown.</summary>
	public bool Valid
	{
		get { return itemCount > 0 && itemData != null; }
	}
}

/// <summary>What a level may drop at one difficulty.</summary>
[Serializable]
public class LevelLootData
{
	public string _level;
	public int _difficulty;
	public List<LevelLootItemData> _items = new List<LevelLootItemData>();

	private Dictionary<string, LevelLootItemData> _lootItemDataDict;

	/// <summary>The drops by item id, in the order of the data (a repeated id keeps its first row).</summary>
	public Dictionary<string, LevelLootItemData> lootItemDataDict
	{
		get
		{
			if (_lootItemDataDict == null)
			{
				_lootItemDataDict = new Dictionary<string, LevelLootItemData>();
				foreach (LevelLootItemData item in _items)
				{
					if (item.itemID != null && !_lootItemDataDict.ContainsKey(item.itemID))
					{
						_lootItemDataDict.Add(item.itemID, item);
					}
				}
			}
			return _lootItemDataDict;
		}
	}
}

/// <summary>The drops of every level and difficulty (Resources/LevelLootData).</summary>
public class LevelLootDataList : ScriptableObject
{
	public List<LevelLootData> _dataList = new List<LevelLootData>();

	private Dictionary<string, LevelLootData> _dataDict;

	/// <summary>The key of a level's drops at a difficulty, e.g. "level_1_3#0".</summary>
	public static string Key(string levelName, int difficulty)
	{
		return levelName + "#" + difficulty;
	}

	/// <summary>The drops by Key(level, difficulty).</summary>
	public Dictionary<string, LevelLootData> dataDict
	{
		get
		{
			if (_dataDict == null)
			{
				_dataDict = new Dictionary<string, LevelLootData>();
				foreach (LevelLootData data in _dataList)
				{
					string key = Key(data._level, data._difficulty);
					if (!_dataDict.ContainsKey(key))
					{
						_dataDict.Add(key, data);
					}
				}
			}
			return _dataDict;
		}
	}
}
