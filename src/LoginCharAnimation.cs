using UnityEngine;

/// <summary>
/// The animations of a class's model on the character selection stage: its show loop while it is
/// at the front (enabled), and the startup animation played when the game starts with it.
/// </summary>
public class LoginCharAnimation : MonoBehaviour
{
	public const string SHOW_LOOP = "show_loop";
	public const string STARTUP = "startup";

	/// <summary>The animation playing: none while disabled.</summary>
	public string _playing = string.Empty;

	void OnEnable()
	{
		_playing = SHOW_LOOP;
	}

	void OnDisable()
	{
		_playing = string.Empty;
	}

	public void PlayStartupAnimation()
	{
		_playing = STARTUP;
	}
}
