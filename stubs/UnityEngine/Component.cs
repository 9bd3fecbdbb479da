// Stand-in for the Unity engine's Component, Behaviour and MonoBehaviour: scripts on a GameObject,
// their messages (Awake, OnEnable, Start, Update, LateUpdate, OnGUI, OnDisable, OnDestroy, and any
// method called by name), coroutines and Invoke.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	public class Component : Object
	{
		[NonSerialized] internal GameObject _gameObject;

		public GameObject gameObject { get { return _gameObject; } }
		public Transform transform { get { return _gameObject.transform; } }
		public override string name { get { return _gameObject.name; } set { _gameObject.name = value; } }
		/// <summary>The Camera on the same GameObject, or null.</summary>
		public Camera camera { get { return _gameObject.GetComponent<Camera>(); } }

		public Component GetComponent(Type type) { return _gameObject.GetComponent(type); }
		public T GetComponent<T>() { return _gameObject.GetComponent<T>(); }
		public T[] GetComponents<T>() { return _gameObject.GetComponents<T>(); }
		public T GetComponentInChildren<T>() { return _gameObject.GetComponentInChildren<T>(); }
		public T[] GetComponentsInChildren<T>() { return _gameObject.GetComponentsInChildren<T>(); }
		public T[] GetComponentsInChildren<T>(bool includeInactive) { return _gameObject.GetComponentsInChildren<T>(includeInactive); }
		public void SendMessage(string methodName) { _gameObject.SendMessage(methodName); }
		public void SendMessage(string methodName, object value) { _gameObject.SendMessage(methodName, value); }

		internal virtual void RefreshState() { }
	}

	public class Behaviour : Component
	{
		[SerializeField] private bool m_Enabled = true;

		public bool enabled
		{
			get { return m_Enabled; }
			set
			{
				if (m_Enabled == value) return;
				m_Enabled = value;
				if (_gameObject._built) RefreshState();
			}
		}
	}

	public class MonoBehaviour : Behaviour
	{
		[NonSerialized] internal bool _awoken, _live, _started;
		[NonSerialized] private readonly List<Coroutine> _coroutines = new List<Coroutine>();
		[NonSerialized] private readonly List<KeyValuePair<float, string>> _invokes = new List<KeyValuePair<float, string>>();

		public static void print(object message) { Debug.Log(message); }

		internal override void RefreshState()
		{
			if (_destroyed) return;
			bool active = _gameObject.activeInHierarchy;
			if (active && !_awoken)
			{
				_awoken = true;
				CallMessage("Awake", null);
			}
			bool live = active && enabled;
			if (live && !_live)
			{
				_live = true;
				CallMessage("OnEnable", null);
			}
			else if (!live && _live)
			{
				_live = false;
				CallMessage("OnDisable", null);
			}
			// an inactive object runs no coroutines, as in the engine
			if (!active) _coroutines.Clear();
		}

		/// <summary>Calls a method by name, passing the value where it takes one parameter.</summary>
		internal bool CallMessage(string methodName, object value)
		{
			MethodInfo m = FindMethod(GetType(), methodName, value != null);
			if (m == null) return false;
			ParameterInfo[] ps = m.GetParameters();
			object result;
			try
			{
				result = m.Invoke(this, ps.Length == 0 ? null : new object[] { value });
			}
			catch (TargetInvocationException e)
			{
				Debug.LogError(e.InnerException.ToString());
				return true;
			}
			var routine = result as IEnumerator;
			if (routine != null) StartCoroutine(routine);
			return true;
		}

		private static readonly Dictionary<string, MethodInfo> _methods = new Dictionary<string, MethodInfo>();

		// The nearest method of that name, the overload taking a value first when one is passed.
		internal static MethodInfo FindMethod(Type type, string methodName, bool withValue)
		{
			string key = type.FullName + ":" + methodName + ":" + withValue;
			MethodInfo found;
			if (_methods.TryGetValue(key, out found)) return found;
			for (Type t = type; t != null && found == null; t = t.BaseType)
			{
				foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					int count = m.GetParameters().Length;
					if (m.Name != methodName || count > 1 || m.IsGenericMethod) continue;
					if (found == null || count == (withValue ? 1 : 0)) found = m;
				}
			}
			_methods[key] = found;
			return found;
		}

		// One frame of this script, as the player loop runs it.
		internal void RunStart()
		{
			if (!_live || _started) return;
			_started = true;
			CallMessage("Start", null);
		}

		internal void RunInvokes()
		{
			for (int i = 0; i < _invokes.Count; i++)
			{
				if (_invokes[i].Key > Time.time) continue;
				string methodName = _invokes[i].Value;
				_invokes.RemoveAt(i--);
				CallMessage(methodName, null);
			}
		}

		internal void RunCoroutines()
		{
			foreach (Coroutine c in _coroutines.ToArray())
			{
				if (_destroyed || !_gameObject.activeInHierarchy) return;
				if (!c.Step()) _coroutines.Remove(c);
			}
		}

		/// <summary>
		/// Unlike Unity, which logs an error and starts nothing when the GameObject is inactive,
		/// this stub always creates the coroutine and runs its first step at once.
		/// </summary>
		public Coroutine StartCoroutine(IEnumerator routine)
		{
			var c = new Coroutine(routine);
			if (c.Step()) _coroutines.Add(c);
			return c;
		}

		public Coroutine StartCoroutine(string methodName, object value)
		{
			Coroutine c = StartCoroutine((IEnumerator)FindMethod(GetType(), methodName, true).Invoke(this, new[] { value }));
			c.name = methodName;
			return c;
		}

		// Only stops coroutines started by name, as the engine does.
		public void StopCoroutine(string methodName)
		{
			foreach (Coroutine c in _coroutines) if (c.name == methodName) c.done = true;
		}

		public void StopAllCoroutines()
		{
			foreach (Coroutine c in _coroutines) c.done = true;
			_coroutines.Clear();
		}

		public void Invoke(string methodName, float time)
		{
			_invokes.Add(new KeyValuePair<float, string>(Time.time + time, methodName));
		}

		public void CancelInvoke(string methodName)
		{
			_invokes.RemoveAll(p => p.Value == methodName);
		}
	}

	public class YieldInstruction { }

	public sealed class WaitForSeconds : YieldInstruction
	{
		internal readonly float seconds;
		public WaitForSeconds(float seconds) { this.seconds = seconds; }
	}

	public sealed class Coroutine : YieldInstruction
	{
		private readonly Stack<IEnumerator> _stack = new Stack<IEnumerator>();
		private float _wakeTime = -1f;
		private Coroutine _waitFor;
		internal bool done;
		internal string name;

		internal Coroutine(IEnumerator routine) { _stack.Push(routine); }

		/// <summary>Runs the routine to its next yield; false once it has ended.</summary>
		internal bool Step()
		{
			if (done) return false;
			if (_wakeTime >= 0f && Time.time < _wakeTime) return true;
			if (_waitFor != null && !_waitFor.done) return true;
			_wakeTime = -1f;
			_waitFor = null;
			while (_stack.Count > 0)
			{
				IEnumerator top = _stack.Peek();
				// An exception thrown by the routine is not caught in this stub, whereas Unity
				// logs it and ends that coroutine.
				if (!top.MoveNext())
				{
					_stack.Pop();
					continue;
				}
				object current = top.Current;
				if (current is WaitForSeconds) _wakeTime = Time.time + ((WaitForSeconds)current).seconds;
				else if (current is Coroutine) _waitFor = (Coroutine)current;
				else if (current is IEnumerator)
				{
					_stack.Push((IEnumerator)current);
					continue;
				}
				return true;
			}
			done = true;
			return false;
		}
	}
}
