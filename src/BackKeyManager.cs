using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// The layers that the device's back key closes, newest first: each screen or box pushes itself
/// with the handler that closes it, and pops itself when it closes.
/// </summary>
public class BackKeyManager : MonoBehaviour
{
	public delegate void BackDelegate();

	/// <summary>One layer: its object and the handler that closes it.</summary>
	public class SBackKeyInfo
	{
		public GameObject _go;
		public BackDelegate _onBack;
	}

	public static BackKeyManager Instance { get; private set; }

	private readonly List<SBackKeyInfo> _layers = new List<SBackKeyInfo>();

	void Awake()
	{
		Instance = this;
	}

	public int Depth
	{
		get { return _layers.Count; }
	}

	/// <summary>Adds a layer that onBack closes; the rest tells who pushed it, from where.</summary>
	public void Push(object owner, GameObject go, BackDelegate onBack, string methodName, int line)
	{
		_layers.Add(new SBackKeyInfo { _go = go, _onBack = onBack });
	}

	public void Pop()
	{
		if (_layers.Count > 0)
		{
			_layers.RemoveAt(_layers.Count - 1);
		}
	}

	/// <summary>The newest layer, or null.</summary>
	public SBackKeyInfo Top()
	{
		return _layers.Count > 0 ? _layers[_layers.Count - 1] : null;
	}

	void Update()
	{
		if (Input.GetKeyDown(KeyCode.Escape) && _layers.Count > 0)
		{
			Top()._onBack();
		}
	}
}
