using System;

/// <summary>Whether a gift pack is on sale now, and for how much longer.</summary>
public class GiftState
{
	private readonly DateTime _start;
	private readonly DateTime _end;

	public GiftState(GiftData data)
	{
		_start = TimeUtils.ConvertFromStringWithSplit(data._startTime, "- :");
		_end = TimeUtils.ConvertFromStringWithSplit(data._endTime, "- :");
	}

	public bool IsActive()
	{
		DateTime now = GluonManager.Instance.serverTime;
		return now >= _start && now < _end;
	}

	public string GetRemainingTimeStr()
	{
		TimeSpan left = _end - GluonManager.Instance.serverTime;
		return string.Format("{0}d {1:00}:{2:00}:{3:00}", left.Days, left.Hours, left.Minutes, left.Seconds);
	}
}
