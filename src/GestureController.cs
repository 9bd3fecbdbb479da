using UnityEngine;

/// <summary>The swipe settings of a screen: the distance that makes one step of a swipe.</summary>
public class GestureController : MonoBehaviour
{
	public float _minimumAmplitude = 50f;
}
