// Stand-in for the local notification plugins (ANotificationManager, PluginPushNotifications) and the
// push server registration: nothing reaches a phone; the notifications the game schedules are kept in
// a list with their due time, until cleared, and each is written to the console as it is scheduled.
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>A local notification as the game scheduled it.</summary>
public class LocalNotification
{
	public readonly string text;
	/// <summary>Game time (UnityEngine.Time.time) at which it is due.</summary>
	public readonly float dueTime;
	/// <summary>Clock time at which it is due.</summary>
	public readonly DateTime dueDate;

	internal LocalNotification(string text, float delaySeconds)
	{
		this.text = text;
		dueTime = Time.time + delaySeconds;
		dueDate = DateTime.Now.AddSeconds(delaySeconds);
	}

	/// <summary>Past its due time: shown in the tray (active), no longer waiting (scheduled).</summary>
	public bool IsDue
	{
		get { return Time.time >= dueTime; }
	}
}

public static class ANotificationManager
{
	private static bool _enabled = true;
	private static readonly List<LocalNotification> _notifications = new List<LocalNotification>();

	/// <summary>Whether the player lets the game notify; none is scheduled while off.</summary>
	public static bool Enabled
	{
		get { return _enabled; }
	}

	/// <summary>The notifications kept: those still waiting and those already due (active).</summary>
	public static IList<LocalNotification> Notifications
	{
		get { return _notifications.AsReadOnly(); }
	}

	// Nothing to set up: the notifications are kept in memory here.
	public static void Init() { }

	public static void SetEnabled(bool enabled)
	{
		_enabled = enabled;
	}

	/// <summary>Removes the notifications already due (those in the tray).</summary>
	public static void ClearActiveNotifications()
	{
		_notifications.RemoveAll(n => n.IsDue);
	}

	/// <summary>Removes the notifications still waiting for their time.</summary>
	public static void ClearScheduledNotifications()
	{
		_notifications.RemoveAll(n => !n.IsDue);
	}

	internal static void Schedule(float delaySeconds, string text)
	{
		if (!_enabled) return;
		_notifications.Add(new LocalNotification(text, delaySeconds));
		Debug.Log("local notification in " + delaySeconds + " s: " + text);
	}
}

public static class PluginPushNotifications
{
	/// <summary>Schedules a local notification showing the text in that many seconds.</summary>
	public static void AddLocalPushNotication(float delaySeconds, string text)
	{
		ANotificationManager.Schedule(delaySeconds, text);
	}
}

/// <summary>Registration with the push server: the product the game registers under.</summary>
public class PushServerRegister
{
	private static PushServerRegister _instance;

	/// <summary>The product id from the setting GAME_PUSH_PRODUCT_ID; empty when unset (no push service here).</summary>
	public string PRODUCT_ID = Environment.GetEnvironmentVariable("GAME_PUSH_PRODUCT_ID") ?? string.Empty;

	public static PushServerRegister Instance
	{
		get
		{
			if (_instance == null) _instance = new PushServerRegister();
			return _instance;
		}
	}
}
