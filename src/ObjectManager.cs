using UnityEngine;
using System.Collections.Generic;

/// <summary>The characters active in the level being played, the player's hero among them.</summary>
public class ObjectManager : MonoBehaviour
{
	public static ObjectManager Instance { get; private set; }

	private readonly List<CharacterInstance> _characters = new List<CharacterInstance>();

	void Awake()
	{
		Instance = this;
	}

	/// <summary>Brings an activated character into the level (once).</summary>
	public void Add(CharacterInstance character)
	{
		if (!_characters.Contains(character))
		{
			_characters.Add(character);
		}
	}

	/// <summary>The action controller of the player's hero (the first hero activated), or null.</summary>
	public ActionController GetMyActionController()
	{
		_characters.RemoveAll(c => c._actionController == null);
		foreach (CharacterInstance character in _characters)
		{
			if (character is HeroInstance)
			{
				return character._actionController;
			}
		}
		return null;
	}
}
