using UnityEngine;

/// <summary>The data file of evolution recipes.</summary>
public class EvolutionDataList : ScriptableObject
{
	public EvolutionData[] _dataList;

	/// <summary>The recipe of the item level, rarity and evolution level, or null.</summary>
	public EvolutionData FindMatch(int level, int rareLevel, int evolutionLevel)
	{
		return System.Array.Find(_dataList, d => d._level == level && d._rareLevel == rareLevel && d._evolutionLevel == evolutionLevel);
	}
}
