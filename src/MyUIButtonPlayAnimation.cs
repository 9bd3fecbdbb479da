using UnityEngine;

/// <summary>
/// The button that slides the town's tool bar out and back: its clip moves the target by the offset
/// and back again, reaching its end at once, then the receiver hears callWhenFinished.
/// </summary>
public class MyUIButtonPlayAnimation : MonoBehaviour
{
	public Transform target;
	public Vector3 offset;
	public GameObject eventReceiver;
	public string callWhenFinished;

	// Whether the clip last ran to its end (the target moved by the offset).
	private bool _atEnd;

	void OnClick()
	{
		Play(true);
	}

	/// <summary>Forward plays the clip the other way from its last play (the button toggles the bar); backward returns it to its start.</summary>
	public void Play(bool forward)
	{
		bool toEnd = forward && !_atEnd;
		if (toEnd != _atEnd)
		{
			target.localPosition += toEnd ? offset : -offset;
			_atEnd = toEnd;
		}
		if (eventReceiver != null && !string.IsNullOrEmpty(callWhenFinished))
		{
			eventReceiver.SendMessage(callWhenFinished, SendMessageOptions.DontRequireReceiver);
		}
	}
}
