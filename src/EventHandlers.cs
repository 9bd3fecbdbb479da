using System;
using System.Collections.Generic;

/// <summary>The handlers that the event managers' screens register, by notification type.</summary>
public class EventHandlers<T>
{
	private readonly Dictionary<T, Action> _handlers = new Dictionary<T, Action>();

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
}
