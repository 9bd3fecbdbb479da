using System;
using System.Collections.Generic;

/// <summary>
/// The evolution recipe of the items of one level and rarity at one evolution level: its three
/// materials and its soft currency cost.
/// </summary>
[Serializable]
public class EvolutionData
{
	public int _level;
	public int _rareLevel;
	public int _evolutionLevel;
	public int _costSc;
	public List<EvolutionUpgradeNeed> _needList = new List<EvolutionUpgradeNeed>();
}
