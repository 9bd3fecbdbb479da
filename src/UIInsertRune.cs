using UnityEngine;

/// <summary>The rune inserting screen; it shows the soft currency again when told it changed.</summary>
public class UIInsertRune : MonoBehaviour
{
	public static bool isNeedUpdateSCLabel;
}
