using UnityEngine;
using System;

/// <summary>
/// A countdown shown in its label; when it reaches the end it tells its listener once.
/// </summary>
public class UITimer : MonoBehaviour
{
	public interface UITimeUp
	{
		void OnTimeUp();
	}

	public UILabel _timerText;

	private UITimeUp _listener;
	private DateTime _endTime;
	private bool _running;

	public void StartTimer(DateTime endTime, UITimeUp listener)
	{
		_endTime = endTime;
		_listener = listener;
		_running = true;
	}

	void Update()
	{
		if (!_running)
		{
			return;
		}
		TimeSpan left = _endTime - GluonManager.Instance.serverTime;
		if (left <= TimeSpan.Zero)
		{
			_running = false;
			_listener.OnTimeUp();
			return;
		}
		_timerText.text = string.Format("{0:00}:{1:00}:{2:00}", (int)left.TotalHours, left.Minutes, left.Seconds);
	}
}
