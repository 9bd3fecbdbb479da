using UnityEngine;

/// <summary>Fixed settings of the game.</summary>
public class GameSettings : MonoBehaviour
{
	public static GameSettings Instance { get; private set; }

	/// <summary>The largest bag the player can buy up to.</summary>
	public int MaxBagSize = 400;

	void Awake()
	{
		Instance = this;
	}
}
