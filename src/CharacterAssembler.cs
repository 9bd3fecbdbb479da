using UnityEngine;

/// <summary>Builds the heroes' models; the art is not here, so a model is its named object and its AvatarController.</summary>
public class CharacterAssembler
{
	public static readonly CharacterAssembler Singleton = new CharacterAssembler();

	/// <summary>The hero model of the asset (e.g. "warrior_selection"), for show: no AI drives it.</summary>
	public GameObject AssembleCharacterWithoutAI(string assetName)
	{
		// A model with a prefab in Resources/Characters/ also holds the scripts it lists (the
		// selection models' LoginCharAnimation).
		GameObject prefab = Resources.Load<GameObject>("Characters/" + assetName);
		GameObject hero = prefab != null ? (GameObject)Object.Instantiate(prefab) : new GameObject(assetName);
		hero.name = assetName;
		if (hero.GetComponent<AvatarController>() == null)
		{
			hero.AddComponent<AvatarController>();
		}
		return hero;
	}
}
