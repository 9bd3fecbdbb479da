using UnityEngine;
using System;
using System.Collections.Generic;

/// <summary>
/// One class's profile on the account: whether it is played, its level, its soft currency, soul
/// shards and gacha tokens, its equipped items and inventory, and its one-time tutorials.
/// </summary>
[Serializable]
public class PlayerProfile
{
	public int _class;
	public bool _used;
	public int _currentLevel = 1;
	public int _currentSC;
	public int _soulShard;
	/// <summary>The highest difficulty the class has opened (0 the first).</summary>
	public int _difficultyLevel;
	/// <summary>The items it wears, one per part; each is an entry of its inventory too.</summary>
	public List<ItemInventory> _equipment = new List<ItemInventory>();
	public List<string> _items = new List<string>();
	public PlayerInventory _playerInventory = new PlayerInventory();
	public Dictionary<string, int> _gachaTokens = new Dictionary<string, int>();
	public Dictionary<string, int> _tutorialStates = new Dictionary<string, int>();
	/// <summary>The levels passed, by "level#difficulty": the EW_LEVEL_STATE of the best pass.</summary>
	public Dictionary<string, int> _levelStates = new Dictionary<string, int>();

	public delegate void OnProfileChanged(PlayerProfile profile);
	public OnProfileChanged _onSoftCurrencyChanged;

	public int CurrentLevel
	{
		get { return _currentLevel; }
		set { _currentLevel = value; }
	}

	public int CurrentSC
	{
		get { return _currentSC; }
		set
		{
			_currentSC = value;
			if (_onSoftCurrencyChanged != null)
			{
				_onSoftCurrencyChanged(this);
			}
		}
	}

	/// <summary>The soul shards, the soul store's currency.</summary>
	public int SoulShard
	{
		get { return _soulShard; }
		set { _soulShard = value; }
	}

	public void ClearDelegate()
	{
		_onSoftCurrencyChanged = null;
	}

	/// <summary>
	/// Whether the server's record of the class's learned skills agrees with the profile's. The
	/// profile learns no skills, so only an empty record (or none) agrees.
	/// </summary>
	public bool CheckSkillState(System.Collections.ArrayList serverSkills)
	{
		return serverSkills == null || serverSkills.Count == 0;
	}

	/// <summary>A new profile of this class: not yet played, wearing its starting equipment, with its starting items.</summary>
	public void CreateDefault(string[] equipment, string[] items)
	{
		_used = false;
		_equipment = new List<ItemInventory>();
		foreach (string itemId in equipment ?? new string[0])
		{
			_equipment.Add(CreateItem(DataManager.Instance.GetItemData(itemId)));
		}
		_items = new List<string>(items ?? new string[0]);
		LinkEquipment();
	}

	/// <summary>Whether the profile wears the item (that very entry of its inventory).</summary>
	public bool IsWorn(ItemInventory item)
	{
		return _equipment.Contains(item);
	}

	// Each worn item is taken as the inventory's entry of the same item in the same state (any such
	// entry is as good), or else put in the inventory.
	private void LinkEquipment()
	{
		List<ItemInventory> inventory = _playerInventory._inventory;
		for (int i = 0; i < _equipment.Count; i++)
		{
			string worn = Zenmetor.Utils.EW3Json.jsonEncode(_equipment[i].SaveToJson());
			ItemInventory entry = inventory.Find(item => !_equipment.Contains(item) && Zenmetor.Utils.EW3Json.jsonEncode(item.SaveToJson()) == worn);
			if (entry != null)
			{
				_equipment[i] = entry;
			}
			else if (!inventory.Contains(_equipment[i]))
			{
				inventory.Add(_equipment[i]);
			}
		}
	}

	/// <summary>One new piece of an item, with the attributes of its data.</summary>
	public static ItemInventory CreateItem(ItemData itemData)
	{
		ItemInventory item = new ItemInventory();
		item._itemDataId = itemData._id;
		item._amount = 1;
		item._isNew = true;
		item._equipAttList = ScriptableObject.CreateInstance<EquipAttList>();
		CreateAttribute(itemData, item._equipAttList);
		return item;
	}

	/// <summary>Fills the list with the attributes of the item data.</summary>
	public static void CreateAttribute(ItemData itemData, EquipAttList attList)
	{
		attList._attList.Clear();
		if (itemData._attributes == null)
		{
			return;
		}
		foreach (EquipAtt att in itemData._attributes)
		{
			attList._attList.Add(new EquipAtt { _type = att._type, _value = att._value });
		}
	}

	/// <summary>
	/// Adds to the list a model of each piece of another player's equipment, made for the class: an
	/// object holding its EWEquipmentsBase.
	/// </summary>
	public static void GetOtherEquipmentInstanceWithIds(List<GameObject> instances, List<EWPlayerInfo.EquipmentIdx> equipIds, int playerClass)
	{
		foreach (EWPlayerInfo.EquipmentIdx equipment in equipIds)
		{
			GameObject model = new GameObject(equipment._id);
			EWEquipmentsBase piece = model.AddComponent<EWEquipmentsBase>();
			piece._itemId = equipment._id;
			piece._evolutionLevel = equipment._evolutionLevel;
			piece._class = playerClass;
			instances.Add(model);
		}
	}

	/// <summary>Adds to the list a model of each piece of equipment this profile wears, made for the class.</summary>
	public void GetSelfEquipmentInstance(List<GameObject> instances, int playerClass)
	{
		List<EWPlayerInfo.EquipmentIdx> equipIds = new List<EWPlayerInfo.EquipmentIdx>();
		foreach (ItemInventory item in _equipment)
		{
			EWPlayerInfo.EquipmentIdx equipment = new EWPlayerInfo.EquipmentIdx();
			equipment._id = item._itemDataId;
			equipment._evolutionLevel = item._evolutionLevel;
			equipIds.Add(equipment);
		}
		GetOtherEquipmentInstanceWithIds(instances, equipIds, playerClass);
	}

	/// <summary>
	/// Writes the profile into the table: "_used", "_currentLevel", "_currentSC", "_soulShard",
	/// "_difficultyLevel", "_equipment" and "_inventory" (items as ItemInventory.LoadFromJson reads
	/// them, with "is_new"), "_items", "_gachaTokens" and "_tutorialStates" ({id: number}).
	/// </summary>
	public void SaveTo(System.Collections.Hashtable table)
	{
		table["_used"] = _used;
		table["_currentLevel"] = _currentLevel;
		table["_currentSC"] = _currentSC;
		table["_soulShard"] = _soulShard;
		table["_difficultyLevel"] = _difficultyLevel;
		table["_equipment"] = SaveItems(_equipment);
		table["_inventory"] = SaveItems(_playerInventory._inventory);
		table["_items"] = new System.Collections.ArrayList(_items);
		table["_gachaTokens"] = new System.Collections.Hashtable(_gachaTokens);
		table["_tutorialStates"] = new System.Collections.Hashtable(_tutorialStates);
		table["_levelStates"] = new System.Collections.Hashtable(_levelStates);
	}

	/// <summary>Reads the profile as SaveTo writes it; a missing entry keeps the profile's value.</summary>
	public void LoadFrom(System.Collections.Hashtable table)
	{
		if (table["_used"] != null) _used = (bool)table["_used"];
		if (table["_currentLevel"] != null) _currentLevel = Convert.ToInt32(table["_currentLevel"]);
		if (table["_currentSC"] != null) _currentSC = Convert.ToInt32(table["_currentSC"]);
		if (table["_soulShard"] != null) _soulShard = Convert.ToInt32(table["_soulShard"]);
		if (table["_difficultyLevel"] != null) _difficultyLevel = Convert.ToInt32(table["_difficultyLevel"]);
		if (table["_equipment"] != null) _equipment = LoadItems((System.Collections.ArrayList)table["_equipment"]);
		if (table["_inventory"] != null) _playerInventory._inventory = LoadItems((System.Collections.ArrayList)table["_inventory"]);
		if (table["_items"] != null)
		{
			_items = new List<string>();
			foreach (object item in (System.Collections.ArrayList)table["_items"])
			{
				_items.Add((string)item);
			}
		}
		if (table["_gachaTokens"] != null) _gachaTokens = LoadCounts((System.Collections.Hashtable)table["_gachaTokens"]);
		if (table["_tutorialStates"] != null) _tutorialStates = LoadCounts((System.Collections.Hashtable)table["_tutorialStates"]);
		if (table["_levelStates"] != null) _levelStates = LoadCounts((System.Collections.Hashtable)table["_levelStates"]);
		LinkEquipment();
	}

	private static System.Collections.ArrayList SaveItems(List<ItemInventory> items)
	{
		System.Collections.ArrayList list = new System.Collections.ArrayList();
		foreach (ItemInventory item in items)
		{
			System.Collections.Hashtable entry = item.SaveToJson();
			entry["pos"] = item._inventoryPos;
			entry["is_new"] = item._isNew;
			list.Add(entry);
		}
		return list;
	}

	private static List<ItemInventory> LoadItems(System.Collections.ArrayList list)
	{
		List<ItemInventory> items = new List<ItemInventory>();
		foreach (System.Collections.Hashtable entry in list)
		{
			ItemInventory item = new ItemInventory();
			item.LoadFromJson(entry);
			item._isNew = entry["is_new"] != null && (bool)entry["is_new"];
			items.Add(item);
		}
		return items;
	}

	private static Dictionary<string, int> LoadCounts(System.Collections.Hashtable table)
	{
		Dictionary<string, int> counts = new Dictionary<string, int>();
		foreach (System.Collections.DictionaryEntry entry in table)
		{
			counts[(string)entry.Key] = Convert.ToInt32(entry.Value);
		}
		return counts;
	}

	/// <summary>The item worn in the part, or null for an empty slot.</summary>
	public ItemInventory GetCurrentEqupedItem(PART part)
	{
		return _equipment.Find(item => item.ItemData != null && item.ItemData._part == part);
	}

	/// <summary>How many inventory entries are new, not yet seen by the player.</summary>
	public int HasNewItems()
	{
		return _playerInventory._inventory.FindAll(item => item._isNew).Count;
	}

	/// <summary>Whether the inventory has no room left in the account's bag.</summary>
	public bool IsInventoryFull()
	{
		return _playerInventory._inventory.Count >= PlayerInfoManager.Singleton.AccountProfile.BagSize;
	}

	public int getGachaTokenAmount(string tokenId)
	{
		int amount;
		return _gachaTokens.TryGetValue(tokenId, out amount) ? amount : 0;
	}

	public void addGachaToken(string tokenId, int amount)
	{
		_gachaTokens[tokenId] = getGachaTokenAmount(tokenId) + amount;
	}

	/// <summary>Takes amount of the gacha token, down to none.</summary>
	public void reduceGachaToken(string tokenId, int amount)
	{
		_gachaTokens[tokenId] = Math.Max(0, getGachaTokenAmount(tokenId) - amount);
	}

	public void CopyDataFrom(PlayerProfile target)
	{
		_used = target._used;
		_currentLevel = target._currentLevel;
		_currentSC = target._currentSC;
		_soulShard = target._soulShard;
		_equipment = CopyItems(target._equipment);
		_items = new List<string>(target._items);
		_tutorialStates = new Dictionary<string, int>(target._tutorialStates);
		_levelStates = new Dictionary<string, int>(target._levelStates);
		_gachaTokens = new Dictionary<string, int>(target._gachaTokens);
		_playerInventory = new PlayerInventory();
		_playerInventory._inventory = CopyItems(target._playerInventory._inventory);
		LinkEquipment();
	}

	private static List<ItemInventory> CopyItems(List<ItemInventory> items)
	{
		List<ItemInventory> copies = new List<ItemInventory>();
		foreach (ItemInventory item in items)
		{
			ItemInventory copy = new ItemInventory();
			copy.CopyDataFrom(item);
			copies.Add(copy);
		}
		return copies;
	}

	/// <summary>The best state the level was passed at, over the difficulties; E when it never was.</summary>
	public EW_LEVEL_STATE GetLevelState(string levelName)
	{
		EW_LEVEL_STATE best = EW_LEVEL_STATE.E;
		foreach (KeyValuePair<string, int> entry in _levelStates)
		{
			if (entry.Key.StartsWith(levelName + "#") && (EW_LEVEL_STATE)entry.Value > best)
			{
				best = (EW_LEVEL_STATE)entry.Value;
			}
		}
		return best;
	}

	/// <summary>The level's state at the difficulty, its prerequisite being the one of the level config.</summary>
	public EW_LEVEL_STATE GetLevelState(string levelName, int difficulty)
	{
		LevelData level = LevelManager.Singleton.LevelsConfig.GetLevelData(levelName);
		return GetLevelState(levelName, difficulty, level != null ? level._preLevel : string.Empty);
	}

	/// <summary>
	/// The level's state at the difficulty: its best pass there; else NEW_UNLOCK when the class has
	/// opened the difficulty and the prerequisite level (none when empty) is passed at it; else LOCKED.
	/// </summary>
	public EW_LEVEL_STATE GetLevelState(string levelName, int difficulty, string preLevel)
	{
		int state;
		if (_levelStates.TryGetValue(LevelKey(levelName, difficulty), out state))
		{
			return (EW_LEVEL_STATE)state;
		}
		bool preLevelPassed = string.IsNullOrEmpty(preLevel) || GetLevelState(preLevel, difficulty, string.Empty) >= EW_LEVEL_STATE.PSSSED;
		return difficulty <= _difficultyLevel && preLevelPassed ? EW_LEVEL_STATE.NEW_UNLOCK : EW_LEVEL_STATE.LOCKED;
	}

	/// <summary>Records a pass of the level at the difficulty, keeping the best.</summary>
	public void SetLevelState(string levelName, int difficulty, EW_LEVEL_STATE state)
	{
		string key = LevelKey(levelName, difficulty);
		int old;
		if (!_levelStates.TryGetValue(key, out old) || (int)state > old)
		{
			_levelStates[key] = (int)state;
		}
	}

	private static string LevelKey(string levelName, int difficulty)
	{
		return levelName + "#" + difficulty;
	}

	/// <summary>The state of a town tutorial step on this profile: 0 not started, 1 under way, 2 done.</summary>
	public int GetTutorialState(string tutorialId)
	{
		int state;
		return _tutorialStates.TryGetValue(tutorialId, out state) ? state : 0;
	}

	/// <summary>The state of a tutorial shown once (2 when done), 0 when not started.</summary>
	public int GetTutorialStateForOnlyOnce(string tutorialId)
	{
		int state;
		return _tutorialStates.TryGetValue(tutorialId, out state) ? state : 0;
	}

	public void ShowDebugInfo()
	{
		Debug.Log("profile " + (EW_PLAYER_CLASS)_class + " used: " + _used + " level: " + _currentLevel + " sc: " + _currentSC + " equipment: " + string.Join(",", _equipment.ConvertAll(item => item._itemDataId).ToArray()) + " items: " + string.Join(",", _items.ToArray()));
	}
}
