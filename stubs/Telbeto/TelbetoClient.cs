// Stand-in for the game server SDK (zenmetor.Telbeto): TelbetoClient hands each notification the
// server pushes (mail, private message, custom game server) to the subscribers of its type; Gluon
// calls it from Think.
using System;
using System.Collections.Generic;

namespace zenmetor.Telbeto
{
	public class TelbetoClient
	{
		private static TelbetoClient _instance;
		private Dictionary<Type, List<Action<object>>> _subscribers = new Dictionary<Type, List<Action<object>>>();

		public static TelbetoClient Instance
		{
			get { return _instance ?? (_instance = new TelbetoClient()); }
		}

		internal static void Reset()
		{
			_instance = null;
		}

		public void SubscribeToMessage(Type type, Action<object> handler)
		{
			List<Action<object>> handlers;
			if (!_subscribers.TryGetValue(type, out handlers)) _subscribers[type] = handlers = new List<Action<object>>();
			handlers.Add(handler);
		}

		/// <summary>Removes the handler (a delegate of the same method and target) once.</summary>
		public void UnsubscribeFromMessage(Type type, Action<object> handler)
		{
			List<Action<object>> handlers;
			if (_subscribers.TryGetValue(type, out handlers)) handlers.Remove(handler);
		}

		internal void Publish(object notification)
		{
			List<Action<object>> handlers;
			if (!_subscribers.TryGetValue(notification.GetType(), out handlers)) return;
			// A copy, so a handler may subscribe or unsubscribe while the message goes round.
			foreach (Action<object> handler in handlers.ToArray()) handler(notification);
		}
	}
}
