// Stand-in for the Unity engine's attributes, input, screen and the scene components that the game's
// scripts only hold or switch (cameras, colliders, animators, particles, textures). There is no device
// and nothing is drawn: these keep their state and no more.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	[AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
	public sealed class RequireComponent : Attribute
	{
		public readonly Type m_Type;
		public RequireComponent(Type requiredComponent) { m_Type = requiredComponent; }
	}

	[AttributeUsage(AttributeTargets.Field)]
	public sealed class SerializeField : Attribute { }

	[AttributeUsage(AttributeTargets.Field)]
	public sealed class HideInInspector : Attribute { }

	/// <summary>Marks a method that the network may call by name.</summary>
	[AttributeUsage(AttributeTargets.Method)]
	public sealed class RPC : Attribute { }

	public enum KeyCode { None, Alpha1, Alpha2, E, G, H, I, Escape }

	/// <summary>The keys pressed this frame: there is no keyboard here, so no key ever is.</summary>
	public static class Input
	{
		public static bool GetKeyDown(KeyCode key) { return false; }
		public static bool GetKeyUp(KeyCode key) { return false; }
	}

	public static class Screen
	{
		public static int width { get { return 960; } }
		public static int height { get { return 640; } }
	}

	public class Camera : Behaviour { }
	public class Animator : Behaviour { }

	public class Collider : Component
	{
		public bool enabled = true;
	}

	public class BoxCollider : Collider
	{
		public Vector3 center = Vector3.zero;
		public Vector3 size = Vector3.one;
	}

	public class ParticleSystem : Component
	{
		public bool isPlaying = true;
		public void Stop() { isPlaying = false; }
	}

	public class Texture : Object { }
	public class Texture2D : Texture { }
}
