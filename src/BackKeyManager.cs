using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// The layers that the device's back key closes, newest first: each screen or box pushes itself
/// with the handler that closes it, and pops itself when it closes.
/// </summary>
public class BackKeyManager : MonoBehaviour
{
	public delegate void OnBackKey();

	public static BackKeyManager Instance { get; private set; }

	private readonly List<OnBackKey> _layers = new List<OnBackKey>();

	void Awake()
	{
		Instance = this;
	}

	public int Depth
	{
		get { return _layers.Count; }
	}

	/// <summary>Adds a layer that onBack closes; the rest tells who pushed it, from where.</summary>
	public void Push(object owner, GameObject go, OnBackKey onBack, string methodName, int line)
	{
		_layers.Add(onBack);
	}

	public void Pop()
	{
		if (_layers.Count > 0)
		{
			_layers.RemoveAt(_layers.Count - 1);
		}
	}

	void Update()
	{
		if (Input.GetKeyDown(KeyCode.Escape) && _layers.Count > 0)
		{
			_layers[_layers.Count - 1]();
		}
	}
}
