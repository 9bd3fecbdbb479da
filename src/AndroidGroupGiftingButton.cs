using UnityEngine;

/// <summary>
/// The town's Google group gifting button, loaded from its prefab (Android/Prefabs/ButtonGroupGifting)
/// and placed in the town's left anchor.
/// </summary>
public class AndroidGroupGiftingButton : MonoBehaviour
{
}
