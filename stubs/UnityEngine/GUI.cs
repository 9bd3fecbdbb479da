// Stand-in for the Unity engine's immediate-mode GUI (GUI, GUILayout, GUIStyle) as the developer test
// screens use it: each frame's controls are written as text lines (a label as its text, a text field
// as {text}, a button as [text]; a horizontal group on one line). The host taps a button by its text
// and types into the field that follows a label, for the next frame.
using System.Collections.Generic;

namespace UnityEngine
{
	public class GUIStyle
	{
		public string name;
	}

	public class GUISkin
	{
		private readonly Dictionary<string, GUIStyle> _styles = new Dictionary<string, GUIStyle>();

		public GUIStyle GetStyle(string styleName)
		{
			GUIStyle s;
			if (!_styles.TryGetValue(styleName, out s)) _styles[styleName] = s = new GUIStyle { name = styleName };
			return s;
		}
	}

	public sealed class GUILayoutOption { }

	public static class GUI
	{
		private static readonly GUISkin _skin = new GUISkin();
		private static List<string> _lines = new List<string>(), _shown = new List<string>();
		private static readonly List<string> _row = new List<string>();
		private static int _horizontal;
		private static string _tap, _lastLabel;
		private static readonly Dictionary<string, string> _typed = new Dictionary<string, string>();

		public static GUISkin skin { get { return _skin; } }

		/// <summary>The controls drawn in the last frame, a line each.</summary>
		public static IList<string> Lines { get { return _shown.AsReadOnly(); } }

		/// <summary>Taps the button with this text in the next frame.</summary>
		public static void Tap(string text) { _tap = text; }

		/// <summary>Types the text into the field that follows the label with this text, in the next frame.</summary>
		public static void Type(string label, string text) { _typed[label] = text; }

		internal static void BeginFrame()
		{
			_lines = new List<string>();
			_horizontal = 0;
			_lastLabel = null;
		}

		internal static void EndFrame()
		{
			_shown = _lines;
			_tap = null;
			_typed.Clear();
		}

		internal static void Add(string text)
		{
			if (_horizontal > 0) _row.Add(text);
			else _lines.Add(text);
		}

		internal static void BeginRow() { _horizontal++; }

		internal static void EndRow()
		{
			if (--_horizontal > 0) return;
			_lines.Add(string.Join("  ", _row));
			_row.Clear();
		}

		internal static void Label(string text)
		{
			Add(text);
			_lastLabel = text;
		}

		internal static string Field(string text)
		{
			string typed;
			if (_lastLabel != null && _typed.TryGetValue(_lastLabel, out typed))
			{
				_typed.Remove(_lastLabel);
				text = typed;
			}
			_lastLabel = null;
			Add("{" + text + "}");
			return text;
		}

		internal static bool Button(string text)
		{
			Add("[" + text + "]");
			_lastLabel = null;
			if (_tap != text) return false;
			_tap = null;
			return true;
		}

		// Groups only place controls on the screen; the text output has no place.
		public static void BeginGroup(Rect position) { }
		public static void EndGroup() { }
	}

	public static class GUILayout
	{
		public static GUILayoutOption Width(float width) { return new GUILayoutOption(); }
		public static GUILayoutOption Height(float height) { return new GUILayoutOption(); }
		public static GUILayoutOption ExpandWidth(bool expand) { return new GUILayoutOption(); }
		public static GUILayoutOption ExpandHeight(bool expand) { return new GUILayoutOption(); }

		public static void BeginArea(Rect screenRect) { }
		public static void EndArea() { }
		public static void BeginVertical(params GUILayoutOption[] options) { }
		public static void EndVertical() { }
		public static void BeginHorizontal(params GUILayoutOption[] options) { GUI.BeginRow(); }
		public static void EndHorizontal() { GUI.EndRow(); }

		public static void Label(string text, params GUILayoutOption[] options) { GUI.Label(text); }
		public static void Label(string text, GUIStyle style, params GUILayoutOption[] options) { GUI.Label(text); }
		public static string TextField(string text, params GUILayoutOption[] options) { return GUI.Field(text); }
		public static string TextArea(string text, params GUILayoutOption[] options) { return GUI.Field(text); }
		public static bool Button(string text, params GUILayoutOption[] options) { return GUI.Button(text); }
	}
}
