using System;

/// <summary>An item the player owns: which item and how many.</summary>
[Serializable]
public class ItemInventory
{
	public string _itemDataId;
	public int _amount;
}
