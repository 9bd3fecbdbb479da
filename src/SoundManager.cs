using UnityEngine;

/// <summary>
/// Plays the game's sound effects by name; the engine stand-in has no audio device, so the effect
/// played last is what this keeps.
/// </summary>
public class SoundManager : MonoBehaviour
{
	public static SoundManager Instance { get; private set; }

	public string LastSoundEffect { get; private set; }

	void Awake()
	{
		Instance = this;
	}

	public void PlaySoundEffect(string name)
	{
		PlaySoundEffect(name, false);
	}

	public void PlaySoundEffect(string name, bool loop)
	{
		LastSoundEffect = name;
	}
}
