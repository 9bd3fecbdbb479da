using System;

/// <summary>One entry of a gacha group: count of an item ("0" shows a question mark), drawn by its weight.</summary>
[Serializable]
public class GachaLoot
{
	public string _itemId;
	public int _count = 1;
	public int _weight = 1;
}
