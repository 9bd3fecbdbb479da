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

	/// <summary>Whether the inventory holds an item of that type.</summary>
	public bool HasAnyItem(ItemType type)
	{
		return _inventory.Exists(item => item.ItemData != null && item.ItemData._type == type);
	}
}
