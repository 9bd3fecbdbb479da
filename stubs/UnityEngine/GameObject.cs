// Stand-in for the Unity engine's GameObject: a named node of the scene tree holding components,
// active or not, whose components get Awake/OnEnable/OnDisable as the engine gives them.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	public enum SendMessageOptions { RequireReceiver, DontRequireReceiver }

	public sealed class GameObject : Object
	{
		internal readonly List<Component> Components = new List<Component>();
		internal bool _activeSelf = true;
		// false while Instantiate is still filling the copy: no messages until it is whole
		internal bool _built;
		private readonly Transform _transform;

		public int layer;

		public GameObject() : this("New Game Object") { }
		public GameObject(string name) : this(name, true) { }
		public GameObject(string name, params Type[] components) : this(name, true)
		{
			foreach (Type t in components) AddComponent(t);
		}

		internal GameObject(string name, bool built)
		{
			this.name = name;
			_built = built;
			_transform = new Transform();
			_transform._gameObject = this;
			Components.Add(_transform);
			PlayerLoop.Register(this);
		}

		public Transform transform { get { return _transform; } }
		public GameObject gameObject { get { return this; } }
		public bool activeSelf { get { return _activeSelf; } }
		public bool activeInHierarchy
		{
			get { return _activeSelf && (_transform.parent == null || _transform.parent.gameObject.activeInHierarchy); }
		}

		public void SetActive(bool value)
		{
			if (_activeSelf == value) return;
			_activeSelf = value;
			RefreshTree();
		}

		// Runs the messages each component of this tree is owed by its active state.
		internal void RefreshTree()
		{
			if (!_built || _destroyed) return;
			foreach (Component c in Components.ToArray()) c.RefreshState();
			foreach (Transform child in _transform.Children.ToArray()) child.gameObject.RefreshTree();
		}

		internal void ActivateTree()
		{
			_built = true;
			foreach (Transform child in _transform.Children) child.gameObject.ActivateTree();
			if (_transform.parent == null || _transform.parent.gameObject._built) RefreshTree();
		}

		public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }

		public Component AddComponent(Type type)
		{
			Component c = AddComponentInternal(type);
			if (_built) c.RefreshState();
			return c;
		}

		internal Component AddComponentInternal(Type type)
		{
			foreach (RequireComponent req in type.GetCustomAttributes(typeof(RequireComponent), true))
			{
				if (GetComponent(req.m_Type) == null) AddComponent(req.m_Type);
			}
			var c = (Component)Activator.CreateInstance(type, true);
			c._gameObject = this;
			Components.Add(c);
			PlayerLoop.Register(c);
			return c;
		}

		public Component GetComponent(Type type)
		{
			foreach (Component c in Components)
			{
				if (type.IsInstanceOfType(c) && !c._destroyed) return c;
			}
			return null;
		}

		public T GetComponent<T>()
		{
			foreach (Component c in Components)
			{
				if (c is T && !c._destroyed) return (T)(object)c;
			}
			return default(T);
		}

		public T[] GetComponents<T>()
		{
			var list = new List<T>();
			foreach (Component c in Components)
			{
				if (c is T && !c._destroyed) list.Add((T)(object)c);
			}
			return list.ToArray();
		}

		public T GetComponentInChildren<T>()
		{
			T[] all = GetComponentsInChildren<T>(false);
			return all.Length > 0 ? all[0] : default(T);
		}

		public T[] GetComponentsInChildren<T>() { return GetComponentsInChildren<T>(false); }

		public T[] GetComponentsInChildren<T>(bool includeInactive)
		{
			var list = new List<T>();
			Collect(list, includeInactive);
			return list.ToArray();
		}

		private void Collect<T>(List<T> list, bool includeInactive)
		{
			if (!includeInactive && !activeInHierarchy) return;
			list.AddRange(GetComponents<T>());
			foreach (Transform child in _transform.Children) child.gameObject.Collect(list, includeInactive);
		}

		/// <summary>Calls the named method on every script of this object, with the value if it takes one.</summary>
		public void SendMessage(string methodName) { SendMessage(methodName, null, SendMessageOptions.RequireReceiver); }
		public void SendMessage(string methodName, object value) { SendMessage(methodName, value, SendMessageOptions.RequireReceiver); }
		/// <summary>
		/// This stub calls the scripts even when the GameObject is inactive, whereas Unity sends no
		/// message to an inactive object.
		/// </summary>
		public void SendMessage(string methodName, object value, SendMessageOptions options)
		{
			bool received = false;
			foreach (Component c in Components.ToArray())
			{
				var mb = c as MonoBehaviour;
				if (mb != null && !mb._destroyed && mb.CallMessage(methodName, value)) received = true;
			}
			if (!received && options == SendMessageOptions.RequireReceiver)
			{
				Debug.LogError("SendMessage " + methodName + " has no receiver!");
			}
		}
	}
}
