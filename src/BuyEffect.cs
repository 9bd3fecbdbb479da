using UnityEngine;

/// <summary>The "x count" that flies up from a store row when it is bought.</summary>
public class BuyEffect : MonoBehaviour
{
	public UILabel _label;

	public void DoAniamtion(string text)
	{
		_label.text = text;
		TweenScale.Begin(_label.gameObject, 0.3f, Vector3.one);
	}
}
