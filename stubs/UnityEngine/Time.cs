// Stand-in for the Unity engine's Time: every frame advances a fixed step, so runs repeat.
namespace UnityEngine
{
	public static class Time
	{
		private const float Step = 0.05f;
		private static int _frames, _levelFrame;

		public static float deltaTime { get { return Step; } }
		public static float time { get { return _frames * Step; } }
		public static float realtimeSinceStartup { get { return _frames * Step; } }
		public static float timeSinceLevelLoad { get { return (_frames - _levelFrame) * Step; } }

		internal static void Advance() { _frames++; }
		internal static void LevelLoaded() { _levelFrame = _frames; }
		internal static void Reset() { _frames = _levelFrame = 0; }
	}
}
