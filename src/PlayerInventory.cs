using UnityEngine;
using System;
using System.Collections.Generic;

/// <summary>
/// The items of one class's profile. Items of a kind stack on one entry, except equipment: each
/// piece is an entry of its own with its own attributes.
/// </summary>
[Serializable]
public class PlayerInventory
{
	public List<ItemInventory> _inventory = new List<ItemInventory>();

	public void AddItem(string itemDataId, int amount)
	{
		ItemData itemData = DataManager.Instance.GetItemData(itemDataId);
		if (itemData != null && itemData._type == ItemType.EQUIPMENT)
		{
			for (int i = 0; i < amount; ++i)
			{
				_inventory.Add(PlayerProfile.CreateItem(itemData));
			}
			return;
		}
		ItemInventory item = _inventory.Find(i => i._itemDataId == itemDataId);
		if (item == null)
		{
			_inventory.Add(new ItemInventory { _itemDataId = itemDataId, _amount = amount, _isNew = true });
		}
		else
		{
			item._amount += amount;
		}
	}

	/// <summary>Adds count of the item with these attributes: a piece of equipment is an entry each, others stack.</summary>
	public void AddItemInventory(ItemData itemData, EquipAttList attList, int count)
	{
		ItemInventory stack = itemData._type == ItemType.EQUIPMENT ? null : _inventory.Find(i => i._itemDataId == itemData._id);
		if (stack != null)
		{
			stack._amount += count;
			stack._isNew = true;
			return;
		}
		for (int i = 0; i < (itemData._type == ItemType.EQUIPMENT ? count : 1); ++i)
		{
			ItemInventory item = new ItemInventory();
			item._itemDataId = itemData._id;
			item._amount = itemData._type == ItemType.EQUIPMENT ? 1 : count;
			item._isNew = true;
			item._equipAttList = ScriptableObject.CreateInstance<EquipAttList>();
			item._equipAttList.CopyDataFrom(attList);
			_inventory.Add(item);
		}
	}

	public int GetItemCount(string itemDataId)
	{
		int count = 0;
		foreach (ItemInventory item in _inventory)
		{
			if (item._itemDataId == itemDataId)
			{
				count += item._amount;
			}
		}
		return count;
	}

	public int GetItemCount(ItemData itemData)
	{
		return GetItemCount(itemData._id);
	}

	/// <summary>Takes count of the item out, from its first entries on; an entry left with none is dropped.</summary>
	public void RemoveItem(string itemDataId, int count)
	{
		for (int i = 0; i < _inventory.Count && count > 0; )
		{
			ItemInventory item = _inventory[i];
			if (item._itemDataId != itemDataId)
			{
				++i;
				continue;
			}
			int taken = Math.Min(count, item._amount);
			item._amount -= taken;
			count -= taken;
			if (item._amount <= 0)
			{
				_inventory.RemoveAt(i);
			}
			else
			{
				++i;
			}
		}
	}

	public void Clear()
	{
		_inventory.Clear();
	}

	/// <summary>
	/// Adds the items as the server sends them (each as ItemInventory.LoadFromJson reads it), marked
	/// new or not; with replace, in place of the items held.
	/// </summary>
	public void ChangeItems(System.Collections.ArrayList items, bool replace, bool isNew)
	{
		if (replace)
		{
			_inventory.Clear();
		}
		if (items == null)
		{
			return;
		}
		foreach (System.Collections.Hashtable entry in items)
		{
			ItemInventory item = new ItemInventory();
			item.LoadFromJson(entry);
			item._isNew = isNew;
			_inventory.Add(item);
		}
	}

	/// <summary>
	/// Puts the items of a gacha draw in the order drawn ("result": {"prop_id", "count"} for each
	/// draw), an entry a draw: a held entry of the item for each draw of it, a new one for a draw of
	/// soft currency ("money") or of an item not held. Returns the soft currency drawn.
	/// </summary>
	public int resetForGacha(System.Collections.ArrayList result)
	{
		List<ItemInventory> held = new List<ItemInventory>(_inventory);
		_inventory.Clear();
		int sc = 0;
		foreach (System.Collections.Hashtable draw in result)
		{
			string itemId = (string)draw["prop_id"];
			int count = Convert.ToInt32(draw["count"]);
			if (itemId == "money")
			{
				sc += count;
			}
			ItemInventory item = held.Find(i => i._itemDataId == itemId);
			if (item == null)
			{
				item = new ItemInventory();
				item._itemDataId = itemId;
				item._isNew = true;
				item.ForceUpdateItemData();
			}
			else
			{
				held.Remove(item);
			}
			item._amount = count;
			_inventory.Add(item);
		}
		return sc;
	}

	/// <summary>Whether the inventory holds an item of that type.</summary>
	public bool HasAnyItem(ItemType type)
	{
		return _inventory.Exists(item => item.ItemData != null && item.ItemData._type == type);
	}

	/// <summary>
	/// Whether the server's copy of the inventory (entries {"prop_id", "count"}) agrees with this
	/// one: it holds at least as many of each item as the copy lists. No copy (null) agrees.
	/// </summary>
	public bool checkEquipment(System.Collections.ArrayList serverItems)
	{
		if (serverItems == null)
		{
			return true;
		}
		Dictionary<string, int> counts = new Dictionary<string, int>();
		foreach (System.Collections.Hashtable entry in serverItems)
		{
			string itemId = (string)entry["prop_id"];
			int have;
			counts.TryGetValue(itemId, out have);
			counts[itemId] = have + Convert.ToInt32(entry["count"]);
		}
		foreach (KeyValuePair<string, int> count in counts)
		{
			if (GetItemCount(count.Key) < count.Value)
			{
				return false;
			}
		}
		return true;
	}
}
