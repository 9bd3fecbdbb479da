using UnityEngine;

/// <summary>The town HUD's swipes, which slide the tool bar in and out.</summary>
public class TownHUDGestureProcessor : MonoBehaviour
{
	/// <summary>Whether the town's tool bar is slid out of view.</summary>
	public static bool _hidePanel = true;
}
