using UnityEngine;

/// <summary>The data file of fusion levels: for each evolution grade, its levels from 0 to the last.</summary>
public class FusionDataList : ScriptableObject
{
	public FusionData[] _dataList;
}
