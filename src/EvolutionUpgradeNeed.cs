using System;

/// <summary>A material an evolution takes: count of the item.</summary>
[Serializable]
public class EvolutionUpgradeNeed
{
	public string _itemId;
	public int _count;
}
