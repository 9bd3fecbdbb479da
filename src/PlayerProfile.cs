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
	/// <summary>The items it wears, one per part.</summary>
	public List<ItemInventory> _equipment = new List<ItemInventory>();
	public List<string> _items = new List<string>();
	public PlayerInventory _playerInventory = new PlayerInventory();
	public Dictionary<string, int> _gachaTokens = new Dictionary<string, int>();
	public Dictionary<string, int> _tutorialStates = new Dictionary<string, int>();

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

	public void CopyDataFrom(PlayerProfile target)
	{
		_used = target._used;
		_currentLevel = target._currentLevel;
		_currentSC = target._currentSC;
		_soulShard = target._soulShard;
		_equipment = CopyItems(target._equipment);
		_items = new List<string>(target._items);
		_tutorialStates = new Dictionary<string, int>(target._tutorialStates);
		_gachaTokens = new Dictionary<string, int>(target._gachaTokens);
		_playerInventory = new PlayerInventory();
		_playerInventory._inventory = CopyItems(target._playerInventory._inventory);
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
