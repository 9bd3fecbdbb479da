using UnityEngine;

/// <summary>
/// A script that swipes act on: the gesture library hands each swipe to the processors of the
/// screen, as its data and the distance swiped.
/// </summary>
public class GestureProcessor : MonoBehaviour
{
	/// <summary>A swipe with its data: acts as the swipe in its direction.</summary>
	public virtual void ProcessGesture(Gesture.GestureData data, float delta)
	{
		ProcessGesture(data.direction, delta);
	}

	/// <summary>A swipe in the direction; returns whether this processor used it (none here).</summary>
	public virtual bool ProcessGesture(Gesture.Directions direction, float delta)
	{
		return false;
	}
}
