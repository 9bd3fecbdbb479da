using UnityEngine;

/// <summary>The Google gifting button of the town's group gifting button: a tap opens the Google gifting screen.</summary>
public class AndroidGoogleGifting : MonoBehaviour
{
	public void OnGoogleGiftingButtonClick()
	{
		UIManager.Instance.OpenUI("UIGoogleGifting");
	}
}
