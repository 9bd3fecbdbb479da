using System;

/// <summary>The data of one kind of item, as the item data files hold it.</summary>
[Serializable]
public class ItemData
{
	public string _id;
	public int _rareLevel;
}
