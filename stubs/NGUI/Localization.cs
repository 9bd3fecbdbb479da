// Replacement of the NGUI UI toolkit's Localization and UILocalize: the texts come from the game's
// Resources/Localization.txt (lines "KEY = text"), and a key with no text stands for itself.
using System.Collections.Generic;
using System.IO;
using UnityEngine;

/// <summary>
/// The game's texts by key. Resources/Localization.txt holds one "KEY = text" a line; "\n" in a text
/// is a line break; blank lines and lines starting with // are skipped. Without the file there are
/// no texts, and every key stands for itself.
/// </summary>
public class Localization
{
	private static Localization _instance;

	private readonly Dictionary<string, string> _texts = new Dictionary<string, string>();
	private string _currentLanguage = "English";

	public static Localization instance
	{
		get
		{
			if (_instance == null) _instance = new Localization();
			return _instance;
		}
	}

	/// <summary>The language of the texts; the one file is English.</summary>
	public string currentLanguage
	{
		get { return _currentLanguage; }
		set { _currentLanguage = value; }
	}

	private Localization()
	{
		string path = Path.Combine(Resources.Folder, "Localization.txt");
		if (!File.Exists(path)) return;
		foreach (string raw in File.ReadAllLines(path))
		{
			string line = raw.Trim();
			if (line.Length == 0 || line.StartsWith("//")) continue;
			int eq = line.IndexOf('=');
			if (eq <= 0) continue;
			string key = line.Substring(0, eq).Trim();
			string text = line.Substring(eq + 1).Trim().Replace("\\n", "\n");
			_texts[key] = text;
		}
	}

	/// <summary>The text for the key, or the key itself when there is none.</summary>
	public string Get(string key)
	{
		string text;
		if (key != null && _texts.TryGetValue(key, out text)) return text;
		return key;
	}

	public static string Localize(string key)
	{
		return instance.Get(key);
	}
}

/// <summary>Puts the text for its key on the label of its object.</summary>
public class UILocalize : MonoBehaviour
{
	public string key;

	void OnEnable()
	{
		Localize();
	}

	void Start()
	{
		Localize();
	}

	public void Localize()
	{
		if (string.IsNullOrEmpty(key)) return;
		UILabel label = GetComponent<UILabel>();
		if (label != null) label.text = Localization.instance.Get(key);
	}
}
