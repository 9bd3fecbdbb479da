using UnityEngine;
using System;
using System.Collections;

/// <summary>
/// The game's global settings by key, from Resources/GlobalConfig.json; whole numbers read as int.
/// </summary>
public class GlobalConfig
{
	private readonly Hashtable _values = new Hashtable();

	public static GlobalConfig Load()
	{
		var config = new GlobalConfig();
		var asset = Resources.Load("GlobalConfig") as TextAsset;
		var table = asset == null ? null : Zenmetor.Utils.EW3Json.jsonDecode(asset.text) as Hashtable;
		if (table != null)
		{
			foreach (DictionaryEntry entry in table)
			{
				config._values[entry.Key] = entry.Value is double && (double)entry.Value == Math.Floor((double)entry.Value) ? (object)(int)(double)entry.Value : entry.Value;
			}
		}
		return config;
	}

	/// <summary>The value of the key, or null when it is not set.</summary>
	public object getConfig(string key)
	{
		return _values[key];
	}

	/// <summary>Sets the key's value, as the server's answer overrides the data's (e.g. "unlock_mage_price").</summary>
	public void SetValue(IntConfigData data)
	{
		_values[data._id] = data._value;
	}
}
