using UnityEngine;

/// <summary>The gacha screen.</summary>
public class UIGacha : MonoBehaviour
{
	/// <summary>Set before opening: the screen opens on the gold gacha, or on the gacha event, in place of its first page.</summary>
	public static bool _directlyGotoGlodGacha;
	public static bool _directlyGotoEventGacha;
}
