using UnityEngine;

/// <summary>Fixed settings of the game.</summary>
public class GameSettings : MonoBehaviour
{
	public static GameSettings Instance { get; private set; }

	/// <summary>The largest bag the player can buy up to.</summary>
	public int MaxBagSize = 400;

	/// <summary>The loading picture of a level that has none of its own (its layers add "_1", "_2" before the dot).</summary>
	public string DefaultLoadingTexture = "Assets/UI/bundle/Loading/loading_default.png";

	/// <summary>The portrait sprite of each class, as the summary cards name them.</summary>
	public string _magePortraitName = "portrait_mage";
	public string _warriorPortraitName = "portrait_warrior";
	public string _monkPortraitName = "portrait_monk";

	void Awake()
	{
		Instance = this;
	}
}
