using UnityEngine;

/// <summary>The data file of runes.</summary>
public class RuneDataList : ScriptableObject
{
	public RuneData[] _dataList;
}
