// Stand-in for the native side of the plugins that answers the game later (Android's UnitySendMessage
// and the plugins' next-frame callbacks): a hidden script runs what was posted to it on its next
// Update, and a message can be sent to a scene object by name, as the Android side does.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Zenmetor.Plugins
{
	internal class PluginRunner : MonoBehaviour
	{
		private static PluginRunner _instance;
		private readonly List<Action> _posted = new List<Action>();

		// Created the first time, on its own object that lives across scenes; a fresh start of the
		// game (its objects destroyed) gets a new one and drops what the old one still held.
		private static PluginRunner Instance
		{
			get
			{
				if (_instance == null)
				{
					var go = new GameObject("Plugins");
					DontDestroyOnLoad(go);
					_instance = go.AddComponent<PluginRunner>();
				}
				return _instance;
			}
		}

		/// <summary>Runs the action on the next frame.</summary>
		internal static void Post(Action action)
		{
			Instance._posted.Add(action);
		}

		/// <summary>Calls the method of the scripts of the top-level object of that name, as UnitySendMessage does.</summary>
		internal static bool SendToObject(string objectName, string methodName, string argument)
		{
			if (string.IsNullOrEmpty(objectName)) return false;
			foreach (GameObject go in PlayerLoop.Roots)
			{
				if (go.name != objectName) continue;
				go.SendMessage(methodName, argument, SendMessageOptions.DontRequireReceiver);
				return true;
			}
			return false;
		}

		private void Update()
		{
			Action[] due = _posted.ToArray();
			_posted.Clear();
			foreach (Action action in due) action();
		}
	}
}
