// The host: plays the engine's part for the game and no more. It loads the first scene (one object
// holding GameLauncher), runs the player loop, reads commands from standard input and prints what a
// player would see.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using UnityEngine;

public static class Program
{
	public static void Main()
	{
		Start();
		Console.WriteLine("commands: open NAME | send PATH METHOD [ARG...] | wait SECONDS | show | pause | resume | quit");
		string line;
		while (!Application.isQuitting && (line = Console.ReadLine()) != null)
		{
			try
			{
				Run(Split(line));
			}
			catch (Exception e)
			{
				Console.WriteLine("! " + e.Message);
			}
		}
		Application.Quit();
	}

	/// <summary>The first scene: one object holding GameLauncher, and its first frame.</summary>
	public static void Start()
	{
		PlayerLoop.LoadScene("Game");
		new GameObject("GameLauncher").AddComponent<GameLauncher>();
		PlayerLoop.Frame();
	}

	public static void Run(string line) { Run(Split(line)); }

	public static void Run(List<string> words)
	{
		if (words.Count == 0) return;
		switch (words[0])
		{
			case "open":
				UIManager.Instance.OpenUI(words[1]);
				PlayerLoop.Frame();
				break;
			case "send":
				Send(words[1], words[2], words.Skip(3).ToArray());
				PlayerLoop.Frame();
				break;
			case "wait":
				PlayerLoop.Run(float.Parse(words[1], CultureInfo.InvariantCulture));
				break;
			case "show":
				Show();
				break;
			case "pause":
			case "resume":
				// The game goes to the background or comes back, as the engine tells every script.
				PlayerLoop.Broadcast("OnApplicationPause", words[0] == "pause");
				PlayerLoop.Frame();
				break;
			case "quit":
				Application.Quit();
				break;
			default:
				Console.WriteLine("! unknown command " + words[0]);
				break;
		}
	}

	// Words split on spaces; "quoted words" stay one, and \" is a quote inside them.
	private static List<string> Split(string line)
	{
		var words = new List<string>();
		var word = new System.Text.StringBuilder();
		bool quoted = false, any = false;
		for (int i = 0; i < line.Length; i++)
		{
			char c = line[i];
			if (c == '\\' && i + 1 < line.Length && line[i + 1] == '"') word.Append(line[++i]);
			else if (c == '"') quoted = !quoted;
			else if (c == ' ' && !quoted)
			{
				if (any) words.Add(word.ToString());
				word.Clear();
				any = false;
				continue;
			}
			else word.Append(c);
			any = true;
		}
		if (any) words.Add(word.ToString());
		return words;
	}

	/// <summary>An object by path: an open screen's name, or a root object's, then the names below it.</summary>
	public static GameObject Find(string path)
	{
		string[] parts = path.Split(new[] { '/' }, 2);
		GameObject root = UIManager.Instance.GetUI(parts[0]) ?? PlayerLoop.Roots.FirstOrDefault(g => g.name == parts[0]);
		if (root == null || parts.Length == 1) return root;
		Transform t = root.transform.Find(parts[1]);
		return t == null ? null : t.gameObject;
	}

	/// <summary>
	/// Calls the method on the first script of the object that has it, as a tap or a network message
	/// does, or a static method of the class of that name; each argument is read as the parameter's
	/// type, and what the method returns is printed. "GUI" taps or types into the test screens.
	/// </summary>
	public static void Send(string path, string method, string[] args)
	{
		if (path == "GUI")
		{
			if (args.Length == 0) GUI.Tap(method);
			else GUI.Type(method, string.Join(" ", args));
			return;
		}
		GameObject go = Find(path);
		if (go == null)
		{
			Type type = typeof(GameLauncher).Assembly.GetType(path);
			MethodInfo m = type == null ? null : type.GetMethods(BindingFlags.Static | BindingFlags.Public)
				.FirstOrDefault(x => x.Name == method && x.GetParameters().Length == args.Length);
			if (m == null) throw new ArgumentException("no object " + path);
			Call(m, null, args);
			return;
		}
		foreach (MonoBehaviour script in go.GetComponents<MonoBehaviour>())
		{
			for (Type t = script.GetType(); t != typeof(MonoBehaviour); t = t.BaseType)
			{
				MethodInfo m = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
					.FirstOrDefault(x => x.Name == method && x.GetParameters().Length == args.Length);
				if (m == null) continue;
				object result = Call(m, script, args);
				if (result is System.Collections.IEnumerator) script.StartCoroutine((System.Collections.IEnumerator)result);
				return;
			}
		}
		throw new ArgumentException("no method " + method + " with " + args.Length + " arguments on " + path);
	}

	private static object Call(MethodInfo m, object target, string[] args)
	{
		object[] values = m.GetParameters().Select((p, i) => Parse(args[i], p.ParameterType)).ToArray();
		object result = m.Invoke(target, values);
		if (m.ReturnType != typeof(void) && !(result is System.Collections.IEnumerator)) Console.WriteLine("=> " + Format(result));
		return result;
	}

	// A value as text: a list item by item, a plain record by its public fields.
	private static string Format(object value)
	{
		if (value == null) return "null";
		if (value is Array) return "[" + string.Join(", ", ((Array)value).Cast<object>().Select(Format)) + "]";
		Type type = value.GetType();
		if (type.IsPrimitive || value is string || type.IsEnum || value is UnityEngine.Object || type.Namespace == "UnityEngine") return value.ToString();
		FieldInfo[] fields = type.GetFields(BindingFlags.Instance | BindingFlags.Public);
		if (fields.Length == 0) return value.ToString();
		return "{" + string.Join(" ", fields.Select(f => f.Name + "=" + f.GetValue(value))) + "}";
	}

	private static object Parse(string text, Type type)
	{
		if (type == typeof(string)) return text;
		if (text == "null" && !type.IsValueType) return null;
		if (type == typeof(Vector3))
		{
			float[] v = text.Split(',').Select(s => float.Parse(s, CultureInfo.InvariantCulture)).ToArray();
			return new Vector3(v[0], v[1], v.Length > 2 ? v[2] : 0f);
		}
		if (type == typeof(GameObject)) return Find(text);
		if (type.IsEnum) return Enum.Parse(type, text);
		return Convert.ChangeType(text, type, CultureInfo.InvariantCulture);
	}

	/// <summary>Prints each open screen and message box with its labels, buttons and scripts' values, then the scene's other objects and the test screens' controls.</summary>
	public static void Show()
	{
		foreach (GameObject ui in UIManager.Instance.OpenedUIs)
		{
			Console.WriteLine("screen " + ui.name);
			ShowTree(ui, ui.name);
		}
		foreach (GameObject box in UIMessageBoxManager.Instance.OpenedBoxes)
		{
			Console.WriteLine("box " + box.name);
			ShowTree(box, "UIMessageBoxManager/" + box.name);
		}
		foreach (GameObject go in PlayerLoop.SceneRoots)
		{
			if (go.activeSelf)
			{
				Console.WriteLine("object " + go.name + " at " + go.transform.position);
				ShowTree(go, go.name);
			}
		}
		foreach (string line in GUI.Lines)
		{
			Console.WriteLine("gui " + line);
		}
	}

	private static void ShowTree(GameObject go, string path)
	{
		if (!go.activeSelf) return;
		if (go.GetComponents<Component>().Length == 1 && go.transform.childCount == 0) Console.WriteLine("  " + path + " (blank)");
		var label = go.GetComponent<UILabel>();
		if (label != null) Console.WriteLine("  " + path + ": " + label.text);
		var sprite = go.GetComponent<UISprite>();
		if (sprite != null && go.transform.childCount == 0) Console.WriteLine("  " + path + " (sprite " + sprite.spriteName + ")");
		if (go.GetComponent<UIButtonMessage>() != null || go.GetComponent<UIImageButton>() != null || go.GetComponent<UIButton>() != null)
		{
			Console.WriteLine("  [" + path + "]");
		}
		foreach (MonoBehaviour script in go.GetComponents<MonoBehaviour>())
		{
			string name = script.GetType().Name;
			if (name.StartsWith("UI") || name.StartsWith("Tween") || name.StartsWith("Spring")) continue;
			string values = string.Join(" ", script.GetType().GetFields(BindingFlags.Instance | BindingFlags.Public)
				.Where(f => f.FieldType.IsPrimitive || f.FieldType == typeof(string))
				.Select(f => f.Name + "=" + f.GetValue(script)));
			if (values.Length > 0) Console.WriteLine("  " + path + " " + name + " " + values);
		}
		foreach (Transform child in go.transform)
		{
			ShowTree(child.gameObject, path + "/" + child.name);
		}
	}
}
