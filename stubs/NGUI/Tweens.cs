// Replacement of the NGUI UI toolkit's tweens (UITweener, TweenAlpha, TweenColor, TweenScale,
// TweenPosition): a tween goes from "from" to "to", and here it gets there at once, with no frames in
// between, as nothing is drawn to watch it move.
using UnityEngine;

/// <summary>
/// Base of the tweens. Play(true) puts the target at the end value ("to") and Play(false) at the
/// start value ("from"); Reset puts it back at "from". A tween that is enabled arrives at the end of
/// its direction on its next frame and then switches itself off, as a finished tween does.
/// </summary>
public abstract class UITweener : MonoBehaviour
{
	/// <summary>The easing of the tween's curve; with no frames in between, only the end points count.</summary>
	public enum Method { Linear, EaseOut }

	public Method method = Method.Linear;
	public float duration = 1f;
	/// <summary>
	/// The object told, by callWhenFinished, that the tween reached its end; none when null (properties,
	/// so that a screen's blank widgets leave them unset).
	/// </summary>
	public GameObject eventReceiver { get; set; }
	public string callWhenFinished { get; set; }
	[SerializeField] private bool _forward = true;

	public void Play(bool forward)
	{
		_forward = forward;
		enabled = true;
		Apply(forward);
	}

	public void Reset()
	{
		_forward = true;
		Apply(false);
	}

	void Update()
	{
		Apply(_forward);
		enabled = false;
		if (eventReceiver != null && !string.IsNullOrEmpty(callWhenFinished))
		{
			eventReceiver.SendMessage(callWhenFinished, SendMessageOptions.DontRequireReceiver);
		}
	}

	/// <summary>Puts the target at the end value when atEnd, else at the start value.</summary>
	protected abstract void Apply(bool atEnd);

	// The widgets a colour or alpha tween changes: those of its own object, else those under it.
	protected UIWidget[] TargetWidgets()
	{
		UIWidget[] widgets = GetComponents<UIWidget>();
		return widgets.Length > 0 ? widgets : GetComponentsInChildren<UIWidget>(true);
	}
}

/// <summary>Tweens the alpha of its object's widgets.</summary>
public class TweenAlpha : UITweener
{
	public float from = 1f;
	public float to = 1f;

	protected override void Apply(bool atEnd)
	{
		float value = atEnd ? to : from;
		foreach (UIWidget w in TargetWidgets()) w.alpha = value;
	}
}

/// <summary>Tweens the colour of its object's widgets; color is the colour they have now.</summary>
public class TweenColor : UITweener
{
	public Color from = Color.white;
	public Color to = Color.white;
	[SerializeField] private Color _color = Color.white;

	public Color color
	{
		get
		{
			UIWidget[] widgets = TargetWidgets();
			return widgets.Length > 0 ? widgets[0].color : _color;
		}
		set
		{
			_color = value;
			foreach (UIWidget w in TargetWidgets()) w.color = value;
		}
	}

	/// <summary>Tweens the object's colour from what it is now to the given one, arriving at once.</summary>
	public static TweenColor Begin(GameObject go, float duration, Color color)
	{
		TweenColor tween = go.GetComponent<TweenColor>();
		if (tween == null) tween = go.AddComponent<TweenColor>();
		tween.from = tween.color;
		tween.to = color;
		tween.duration = duration;
		tween.Play(true);
		return tween;
	}

	protected override void Apply(bool atEnd)
	{
		color = atEnd ? to : from;
	}
}

/// <summary>Tweens its object's local scale.</summary>
public class TweenScale : UITweener
{
	public Vector3 from = Vector3.one;
	public Vector3 to = Vector3.one;

	/// <summary>Tweens the object's scale from what it is now to the given one, arriving at once.</summary>
	public static TweenScale Begin(GameObject go, float duration, Vector3 scale)
	{
		TweenScale tween = go.GetComponent<TweenScale>();
		if (tween == null) tween = go.AddComponent<TweenScale>();
		tween.from = go.transform.localScale;
		tween.to = scale;
		tween.duration = duration;
		tween.Play(true);
		return tween;
	}

	protected override void Apply(bool atEnd)
	{
		transform.localScale = atEnd ? to : from;
	}
}

/// <summary>Tweens its object's local position.</summary>
public class TweenPosition : UITweener
{
	public Vector3 from = Vector3.zero;
	public Vector3 to = Vector3.zero;

	protected override void Apply(bool atEnd)
	{
		transform.localPosition = atEnd ? to : from;
	}
}
