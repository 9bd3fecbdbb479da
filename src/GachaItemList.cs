using UnityEngine;

/// <summary>The data file of the gachas, in the order the gacha screen lists them.</summary>
public class GachaItemList : ScriptableObject
{
	public GachaItem[] _dataList;
}
