using UnityEngine;

/// <summary>
/// Counts a label's number up (or down) from one value to another, one step at a time, with a
/// prefix before the number ("Lv3", "Lv4", ...). The label is _label, else the one on this object.
/// </summary>
public class NumberIncreaseEffect : MonoBehaviour
{
	public UILabel _label;
	/// <summary>Seconds the count takes from the first value to the last.</summary>
	public float _duration = 0.5f;

	private int _from;
	private int _to;
	private string _prefix = string.Empty;
	private float _timer;
	private bool _running;

	void Awake()
	{
		if (_label == null)
		{
			_label = GetComponent<UILabel>();
		}
	}

	/// <summary>Shows prefix + from at once, then counts to prefix + to over _duration.</summary>
	public void Begin(int from, int to, string prefix)
	{
		if (_label == null)
		{
			_label = GetComponent<UILabel>();
		}
		_from = from;
		_to = to;
		_prefix = prefix ?? string.Empty;
		_timer = 0f;
		_running = from != to && _duration > 0f;
		SetValue(_running ? from : to);
	}

	void Update()
	{
		if (!_running)
		{
			return;
		}
		_timer += Time.deltaTime;
		float t = Mathf.Clamp01(_timer / _duration);
		SetValue(_from + Mathf.RoundToInt((_to - _from) * t));
		if (t >= 1f)
		{
			_running = false;
		}
	}

	private void SetValue(int value)
	{
		if (_label != null)
		{
			_label.text = _prefix + value;
		}
	}
}
