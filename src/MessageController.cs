using UnityEngine;
using System.Collections.Generic;

/// <summary>The battle's messages to the player, shown one after another.</summary>
public class MessageController : MonoBehaviour
{
	public static MessageController Instance { get; private set; }

	/// <summary>The messages waiting to show.</summary>
	public readonly List<string> _messages = new List<string>();

	void Awake()
	{
		Instance = this;
	}

	/// <summary>Drops the messages waiting, so none shows after the battle.</summary>
	public void Reset()
	{
		_messages.Clear();
	}
}
