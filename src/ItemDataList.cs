using UnityEngine;

/// <summary>A data file of items.</summary>
public class ItemDataList : ScriptableObject
{
	public ItemData[] _dataList;
}
