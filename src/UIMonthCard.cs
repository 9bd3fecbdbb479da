using UnityEngine;

/// <summary>The month card screen: whether the card offer is open, and the days the bought card has left.</summary>
public class UIMonthCard : MonoBehaviour
{
	public static bool _isOpen = true;
	public static int _remaining;

	/// <summary>Whether the player holds a month card with days left, whose daily reward can be claimed.</summary>
	public static bool _claimMonthCard
	{
		get { return _remaining > 0; }
	}
}
