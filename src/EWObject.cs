using UnityEngine;

/// <summary>An object of the battle that takes input (a player's hero): its id and the keys held on it.</summary>
public class EWObject : MonoBehaviour
{
	public int ObjectID;
	/// <summary>The input keys held, one bit each.</summary>
	public int InputKeys;
}
