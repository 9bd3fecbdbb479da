using UnityEngine;

/// <summary>
/// The town's Google group gifting button, loaded from its prefab (Android/Prefabs/ButtonGroupGifting)
/// and placed in the town's left anchor.
/// </summary>
public class AndroidGroupGiftingButton : MonoBehaviour
{
	/// <summary>The group's Google gifting button; the prefab holds it beside this script.</summary>
	public AndroidGoogleGifting _aGoogleGifting;

	void Awake()
	{
		if (_aGoogleGifting == null)
		{
			_aGoogleGifting = GetComponent<AndroidGoogleGifting>();
		}
	}

	/// <summary>Shows or hides the gifting button in the town.</summary>
	public void SetButtonActive(bool active)
	{
		gameObject.SetActive(active);
	}
}
