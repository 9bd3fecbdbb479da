using UnityEngine;

/// <summary>The PvP tutorial box, shown before the player's first PvP game.</summary>
public class PvpTutorial : MonoBehaviour
{
	/// <summary>Whether the tutorial is up.</summary>
	public static bool IsShowing { get; private set; }

	void OnEnable()
	{
		IsShowing = true;
	}

	void OnDisable()
	{
		IsShowing = false;
	}
}
