using System;
using System.Collections.Generic;

/// <summary>What a gacha draws from: its entries, each drawn in proportion to its weight.</summary>
[Serializable]
public class GachaGroup
{
	public string _id;
	public List<GachaLoot> _lootList = new List<GachaLoot>();
}
