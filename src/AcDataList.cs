using UnityEngine;

/// <summary>The data file of the battles' actors (Resources/AcDataList).</summary>
public class AcDataList : ScriptableObject
{
	public AcData[] _dataList;

	/// <summary>The actor with this id, or null.</summary>
	public AcData Find(string id)
	{
		return System.Array.Find(_dataList, a => a._id == id);
	}
}
