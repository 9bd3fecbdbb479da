using UnityEngine;

/// <summary>The data file of gacha groups.</summary>
public class GachaGroupList : ScriptableObject
{
	public GachaGroup[] _dataList;
}
