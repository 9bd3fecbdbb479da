using System;

/// <summary>A gift pack the player can buy with hard currency, within its sale window.</summary>
[Serializable]
public class GiftData
{
	public string _id;
	public int _hc;
	public string _imageName;
	/// <summary>The sale window, "yyyy-MM-dd HH:mm:ss" server time.</summary>
	public string _startTime;
	public string _endTime;
}
