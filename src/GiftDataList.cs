using UnityEngine;

/// <summary>The data file of gift packs.</summary>
public class GiftDataList : ScriptableObject
{
	public GiftData[] _dataList;
}
