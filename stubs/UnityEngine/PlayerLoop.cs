// Stand-in for the Unity engine's player loop: runs one frame at a time for every live script (Start,
// Update, Invoke, coroutines, LateUpdate, OnGUI) and destroys what was destroyed at the frame's end.
// The host program (host/) drives it, as the engine's player would.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public static class PlayerLoop
	{
		private static readonly List<GameObject> _objects = new List<GameObject>();
		private static readonly List<MonoBehaviour> _behaviours = new List<MonoBehaviour>();
		private static readonly List<KeyValuePair<float, Object>> _toDestroy = new List<KeyValuePair<float, Object>>();

		/// <summary>The objects at the top of the scene tree, in creation order.</summary>
		public static GameObject[] Roots
		{
			get { return _objects.FindAll(g => !g._destroyed && g.transform.parent == null).ToArray(); }
		}

		/// <summary>The roots of the scene loaded: those that DontDestroyOnLoad did not keep.</summary>
		public static GameObject[] SceneRoots
		{
			get { return Array.FindAll(Roots, g => !g._kept); }
		}

		internal static void Register(GameObject go) { _objects.Add(go); }

		internal static void Register(Component c)
		{
			if (c is MonoBehaviour) _behaviours.Add((MonoBehaviour)c);
		}

		internal static void DestroyLater(Object obj, float delay)
		{
			_toDestroy.Add(new KeyValuePair<float, Object>(Time.time + delay, obj));
		}

		public static void Frame()
		{
			Time.Advance();
			MonoBehaviour[] all = _behaviours.ToArray();
			foreach (MonoBehaviour b in all) b.RunStart();
			foreach (MonoBehaviour b in all) if (b._live && b._started) b.CallMessage("Update", null);
			foreach (MonoBehaviour b in all) if (!b._destroyed && b.gameObject.activeInHierarchy) b.RunInvokes();
			foreach (MonoBehaviour b in all) if (!b._destroyed && b.gameObject.activeInHierarchy) b.RunCoroutines();
			foreach (MonoBehaviour b in all) if (b._live && b._started) b.CallMessage("LateUpdate", null);
			GUI.BeginFrame();
			foreach (MonoBehaviour b in all) if (b._live && b._started) b.CallMessage("OnGUI", null);
			GUI.EndFrame();
			foreach (KeyValuePair<float, Object> pair in _toDestroy.ToArray())
			{
				if (pair.Key > Time.time) continue;
				_toDestroy.Remove(pair);
				DestroyNow(pair.Value);
			}
		}

		/// <summary>Runs frames until the given seconds of game time have passed.</summary>
		public static void Run(float seconds)
		{
			int frames = (int)Math.Ceiling(seconds / Time.deltaTime - 1e-4);
			for (int i = 0; i < frames; i++) Frame();
		}

		/// <summary>Sends a message, with the value if one is given, to every live script, as the engine does for application events.</summary>
		public static void Broadcast(string methodName, object value = null)
		{
			foreach (MonoBehaviour b in _behaviours.ToArray()) if (b._live) b.CallMessage(methodName, value);
		}

		/// <summary>Names the scene that is loaded, as the first scene's start does.</summary>
		public static void LoadScene(string sceneName)
		{
			Application.loadedLevelName = sceneName;
			Time.LevelLoaded();
		}

		/// <summary>Destroys every object and starts time again: a fresh start of the game.</summary>
		public static void Reset()
		{
			foreach (GameObject go in Roots) DestroyNow(go);
			_objects.Clear();
			_behaviours.Clear();
			_toDestroy.Clear();
			Time.Reset();
			Application.isQuitting = false;
			PlayerPrefs.Forget();
			GUI.BeginFrame();
			GUI.EndFrame();
		}

		private static void DestroyNow(Object obj)
		{
			if (obj._destroyed) return;
			var go = obj as GameObject;
			if (go == null)
			{
				var c = obj as Component;
				if (c == null)
				{
					// An asset (a texture, ...): it is gone, nothing else to do.
					obj._destroyed = true;
					return;
				}
				if (c is Transform)
				{
					DestroyNow(c.gameObject);
					return;
				}
				DestroyComponent(c);
				c.gameObject.Components.Remove(c);
				return;
			}
			DisableTree(go);
			foreach (Transform child in go.transform.Children.ToArray()) DestroyNow(child.gameObject);
			foreach (Component c in go.Components.ToArray()) DestroyComponent(c);
			go._destroyed = true;
			go.transform.SetParentInternal(null);
			_objects.Remove(go);
		}

		// As the engine does, a tree being destroyed is first switched off (OnDisable), parent first,
		// while all of it is still there.
		private static void DisableTree(GameObject go)
		{
			foreach (Component c in go.Components.ToArray())
			{
				var b = c as MonoBehaviour;
				if (b != null && b._live)
				{
					b._live = false;
					b.CallMessage("OnDisable", null);
				}
			}
			foreach (Transform child in go.transform.Children.ToArray()) DisableTree(child.gameObject);
		}

		private static void DestroyComponent(Component c)
		{
			var b = c as MonoBehaviour;
			if (b != null)
			{
				if (b._live)
				{
					b._live = false;
					b.CallMessage("OnDisable", null);
				}
				if (b._awoken) b.CallMessage("OnDestroy", null);
				b.StopAllCoroutines();
				_behaviours.Remove(b);
			}
			c._destroyed = true;
		}
	}
}
