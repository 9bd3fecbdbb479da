using UnityEngine;

/// <summary>The player classes' levels (Resources/PLevelDataList).</summary>
public class PLevelDataList : ScriptableObject
{
	public PLevelData[] _dataList;
}
