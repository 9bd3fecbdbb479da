using UnityEngine;

/// <summary>Runs the plugins' share of the game: the play time the analytics report.</summary>
public class PluginManager : MonoBehaviour
{
	public static PluginManager Instance { get; private set; }

	/// <summary>Seconds played, carried over from the save data.</summary>
	public float PlayTimer;

	void Awake()
	{
		Instance = this;
	}

	void Update()
	{
		PlayTimer += Time.deltaTime;
	}
}
