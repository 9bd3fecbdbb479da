/*
 * Collects named values in a dictionary for one sample; adding an existing key throws, so each
 * field source may use a key only once per record.
 */
using UnityEngine;
using System.Collections;

using System.Collections.Generic;

public class FPSMemRecord {

	private Dictionary<string, object> _dict = new Dictionary<string,object>();

	public IEnumerable<KeyValuePair<string, object>> Data()
	{
		foreach(var pair in _dict)
		{
			yield return pair;
		}
	}

	public void Add(string key, object value)
	{
		_dict.Add (key, value);
	}

	public void Clear()
	{
		_dict.Clear ();
	}

}
