using System;
using System.Collections.Generic;

/// <summary>The items of one class's profile; items of a kind stack on one entry.</summary>
[Serializable]
public class PlayerInventory
{
	public List<ItemInventory> _inventory = new List<ItemInventory>();

	public void AddItem(string itemDataId, int amount)
	{
		ItemInventory item = _inventory.Find(i => i._itemDataId == itemDataId);
		if (item == null)
		{
			_inventory.Add(new ItemInventory { _itemDataId = itemDataId, _amount = amount });
		}
		else
		{
			item._amount += amount;
		}
	}

	public int GetItemCount(string itemDataId)
	{
		ItemInventory item = _inventory.Find(i => i._itemDataId == itemDataId);
		return item == null ? 0 : item._amount;
	}
}
