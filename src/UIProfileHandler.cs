using UnityEngine;

/// <summary>The player's profile screen, where the nickname is changed.</summary>
public class UIProfileHandler : MonoBehaviour
{
	/// <summary>Set when the screen opens for the player's first nickname rather than a change.</summary>
	public static bool _isFirstChangeName;
}
