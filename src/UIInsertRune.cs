using UnityEngine;

/// <summary>The rune inserting screen; it shows the soft currency again when told it changed.</summary>
public class UIInsertRune : MonoBehaviour
{
	public static bool isNeedUpdateSCLabel;

	/// <summary>Shows the effect (its object), which plays while it shows.</summary>
	public static void EffectPlay(GameObject effect)
	{
		effect.SetActive(true);
	}

	/// <summary>Hides the effect, which stops it.</summary>
	public static void EffectStop(GameObject effect)
	{
		effect.SetActive(false);
	}
}
