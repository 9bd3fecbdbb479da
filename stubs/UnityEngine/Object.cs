// Stand-in for the Unity engine's base object (UnityEngine.Object): names, the engine's "destroyed
// equals null" rule, Instantiate as a deep clone of an object tree, and Destroy at the end of the frame.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	public class Object
	{
		[NonSerialized] private string _name;
		[NonSerialized] internal bool _destroyed;
		[NonSerialized] internal bool _kept;

		public virtual string name { get { return _name; } set { _name = value; } }

		public static implicit operator bool(Object o) { return !ReferenceEquals(o, null) && !o._destroyed; }
		public static bool operator ==(Object a, Object b)
		{
			bool aNull = !a, bNull = !b;
			if (aNull || bNull) return aNull == bNull;
			return ReferenceEquals(a, b);
		}
		public static bool operator !=(Object a, Object b) { return !(a == b); }
		public override bool Equals(object o) { return o is Object ? this == (Object)o : o == null && !this; }
		public override int GetHashCode() { return base.GetHashCode(); }
		/// <summary>
		/// Gives the name alone; Unity's ToString adds the type in brackets after the name.
		/// </summary>
		public override string ToString() { return name; }

		public static void Destroy(Object obj) { Destroy(obj, 0f); }
		public static void Destroy(Object obj, float t)
		{
			if (obj) PlayerLoop.DestroyLater(obj, t);
		}

		// Objects live until destroyed; there are no scene loads to survive here. The object is only
		// marked as kept, apart from the scene's own (PlayerLoop.SceneRoots).
		public static void DontDestroyOnLoad(Object target)
		{
			Component component = target as Component;
			(component != null ? component.gameObject : target)._kept = true;
		}

		public static Object Instantiate(Object original)
		{
			return Cloner.Clone(original);
		}

		public static Object Instantiate(Object original, Vector3 position, Quaternion rotation)
		{
			Object clone = Cloner.Clone(original);
			Transform t = clone is GameObject ? ((GameObject)clone).transform : ((Component)clone).transform;
			t.position = position;
			t.rotation = rotation;
			return clone;
		}

		public static T Instantiate<T>(T original) where T : Object { return (T)Instantiate((Object)original); }
	}

	/// <summary>
	/// Copies a GameObject tree as the engine instantiates a prefab: serialized fields (public or
	/// [SerializeField], not [NonSerialized]) are copied, references into the copied tree are pointed
	/// at their copies, lists and arrays and [Serializable] classes are copied deeply.
	/// </summary>
	internal static class Cloner
	{
		public static Object Clone(Object original)
		{
			// Only a GameObject or a Component is cloned here, and any other object fails this
			// cast, while Unity's Instantiate also copies assets such as a ScriptableObject.
			GameObject root = original is GameObject ? (GameObject)original : ((Component)original).gameObject;
			var map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
			GameObject copy = CreateTree(root, null, map);
			copy.name = root.name + "(Clone)";
			foreach (var pair in new List<KeyValuePair<object, object>>(map))
			{
				if (pair.Key is Component) CopyFields(pair.Key, pair.Value, map);
			}
			copy.ActivateTree();
			return (Object)map[original];
		}

		private static GameObject CreateTree(GameObject src, Transform parent, Dictionary<object, object> map)
		{
			var go = new GameObject(src.name, false);
			go._activeSelf = src._activeSelf;
			go.layer = src.layer;
			map[src] = go;
			map[src.transform] = go.transform;
			go.transform.localPosition = src.transform.localPosition;
			go.transform.localRotation = src.transform.localRotation;
			go.transform.localScale = src.transform.localScale;
			if (parent != null) go.transform.SetParentInternal(parent);
			foreach (Component c in src.Components)
			{
				if (c is Transform) continue;
				map[c] = go.AddComponentInternal(c.GetType());
			}
			foreach (Transform child in src.transform)
			{
				CreateTree(child.gameObject, go.transform, map);
			}
			return go;
		}

		private static void CopyFields(object src, object dst, Dictionary<object, object> map)
		{
			for (Type t = src.GetType(); t != null && t != typeof(object); t = t.BaseType)
			{
				foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					if (!IsSerialized(f)) continue;
					f.SetValue(dst, CopyValue(f.GetValue(src), map));
				}
			}
		}

		private static bool IsSerialized(FieldInfo f)
		{
			if (f.IsNotSerialized || f.IsInitOnly || f.IsLiteral) return false;
			if (typeof(Delegate).IsAssignableFrom(f.FieldType) || typeof(IDictionary).IsAssignableFrom(f.FieldType)) return false;
			return f.IsPublic || f.IsDefined(typeof(SerializeField), true);
		}

		private static object CopyValue(object v, Dictionary<object, object> map)
		{
			if (v == null || v is string || v.GetType().IsPrimitive || v.GetType().IsEnum) return v;
			if (v is Object)
			{
				object mapped;
				return map.TryGetValue(v, out mapped) ? mapped : v;
			}
			if (v is Array)
			{
				var a = (Array)v;
				var copy = Array.CreateInstance(a.GetType().GetElementType(), a.Length);
				for (int i = 0; i < a.Length; i++) copy.SetValue(CopyValue(a.GetValue(i), map), i);
				return copy;
			}
			Type type = v.GetType();
			if (v is IList && type.IsGenericType)
			{
				var list = (IList)Activator.CreateInstance(type);
				foreach (object e in (IList)v) list.Add(CopyValue(e, map));
				return list;
			}
			if (type.IsDefined(typeof(SerializableAttribute), false) && !type.IsValueType && type.GetConstructor(Type.EmptyTypes) != null)
			{
				object copy = Activator.CreateInstance(type);
				CopyFields(v, copy, map);
				return copy;
			}
			// A value of a type that is not serializable is shared with the clone here, where
			// Unity leaves that field as the new object's initializer made it.
			return v;
		}
	}
}
