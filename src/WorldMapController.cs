using UnityEngine;

/// <summary>The world map the player picks levels on.</summary>
public class WorldMapController : MonoBehaviour
{
	public static WorldMapController Instance { get; private set; }

	/// <summary>The level picked to play next, and its difficulty (0 the first).</summary>
	public static string LevelName;
	public static int DifficultyLevel;

	/// <summary>The mode of the map last made: 0 the campaign.</summary>
	public int MapMode { get; private set; }

	void Awake()
	{
		Instance = this;
	}

	/// <summary>Makes the map of the mode (0 for the campaign), which the world map screen shows.</summary>
	public void CreateWorldMap(int mode)
	{
		MapMode = mode;
	}
}
