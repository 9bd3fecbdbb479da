using UnityEngine;

/// <summary>
/// Plays the game's sound effects by name; the engine stand-in has no audio device, so the effect
/// played last is what this keeps.
/// </summary>
public class SoundManager : MonoBehaviour
{
	public static SoundManager Instance { get; private set; }

	public string LastSoundEffect { get; private set; }

	private readonly System.Collections.Generic.List<string> _loopingEffects = new System.Collections.Generic.List<string>();

	void Awake()
	{
		Instance = this;
	}

	public void PlaySoundEffect(string name)
	{
		PlaySoundEffect(name, false);
	}

	/// <summary>Pauses the sounds playing (as a summary screen over the battle does): the looping effects stop.</summary>
	public void Pause()
	{
		_loopingEffects.Clear();
	}

	public void PlaySoundEffect(string name, bool loop)
	{
		LastSoundEffect = name;
		if (loop && !_loopingEffects.Contains(name))
		{
			_loopingEffects.Add(name);
		}
	}

	/// <summary>Stops the looping effect of that name, if it plays.</summary>
	public void StopSoundEffect(string name)
	{
		_loopingEffects.Remove(name);
	}
}
