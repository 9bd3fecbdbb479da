using UnityEngine;

/// <summary>The triggers of the level being played; the level's object holds it, and Singleton is it while it lives.</summary>
public class TriggerManager : MonoBehaviour
{
	public static TriggerManager Singleton { get; private set; }

	void Awake()
	{
		Singleton = this;
	}

	void OnDestroy()
	{
		if (Singleton == this)
		{
			Singleton = null;
		}
	}
}
