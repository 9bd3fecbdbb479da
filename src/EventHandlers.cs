using UnityEngine;
using System;
using System.Collections.Generic;

/// <summary>The handlers that the event managers' screens register, by notification type, and the events' countdown.</summary>
public class EventHandlers<T>
{
	private readonly Dictionary<T, Action> _handlers = new Dictionary<T, Action>();
	private float _tick;

	public void Register(T type, Action handler)
	{
		Action handlers;
		_handlers.TryGetValue(type, out handlers);
		_handlers[type] = handlers + handler;
	}

	public void UnRegister(T type, Action handler)
	{
		Action handlers;
		if (_handlers.TryGetValue(type, out handlers))
		{
			_handlers[type] = handlers - handler;
		}
	}

	public void Raise(T type)
	{
		Action handlers;
		if (_handlers.TryGetValue(type, out handlers) && handlers != null)
		{
			handlers();
		}
	}

	/// <summary>
	/// Called each frame while the event runs: once a second, raises timeLeftUpdated while time is
	/// left; true once the time is out, when the caller ends the event.
	/// </summary>
	public bool TimeIsOut(TimeSpan left, T timeLeftUpdated)
	{
		_tick += Time.deltaTime;
		if (_tick < 1f)
		{
			return false;
		}
		_tick = 0f;
		if (left > TimeSpan.Zero)
		{
			Raise(timeLeftUpdated);
			return false;
		}
		return true;
	}
}
