using System;

/// <summary>The data of one kind of item, as the item data files hold it.</summary>
[Serializable]
public class ItemData
{
	public string _id;
	public int _rareLevel;
	public ItemType _type;
	/// <summary>The class that can use it, for class-only items.</summary>
	public int _class;
	/// <summary>PvP power; above 0 the item is a PvP item.</summary>
	public int _pvpPower;
}
