using UnityEngine;
using System.Collections.Generic;

/// <summary>The battle's input: the objects the players' input goes to.</summary>
public class InputManager : MonoBehaviour
{
	public static InputManager Instance { get; private set; }

	public List<EWObject> Clients = new List<EWObject>();

	void Awake()
	{
		Instance = this;
	}

	/// <summary>The client of that id, or null.</summary>
	public EWObject GetClient(int objectId)
	{
		return Clients.Find(client => client != null && client.ObjectID == objectId);
	}
}
