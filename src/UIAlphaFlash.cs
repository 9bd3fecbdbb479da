using UnityEngine;

/// <summary>
/// Makes the widgets of its object (else those under it) pulse between two alphas, to draw the eye
/// to them; when stopped they are left fully opaque.
/// </summary>
public class UIAlphaFlash : MonoBehaviour
{
	public float _minAlpha = 0.3f;
	public float _maxAlpha = 1f;
	/// <summary>Seconds of one pulse, from the highest alpha down and back.</summary>
	public float _period = 1f;

	private bool _flashing;
	private float _timer;

	/// <summary>Starts the pulse from the highest alpha, or stops it and shows the widgets fully.</summary>
	public void Flash(bool flash)
	{
		_flashing = flash;
		_timer = 0f;
		SetAlpha(flash ? _maxAlpha : 1f);
	}

	void Update()
	{
		if (!_flashing || _period <= 0f)
		{
			return;
		}
		_timer = (_timer + Time.deltaTime) % _period;
		// Down for the first half of the period, back up for the second.
		float t = _timer * 2f / _period;
		if (t > 1f)
		{
			t = 2f - t;
		}
		SetAlpha(Mathf.Lerp(_maxAlpha, _minAlpha, t));
	}

	private void SetAlpha(float alpha)
	{
		UIWidget[] widgets = GetComponents<UIWidget>();
		if (widgets.Length == 0)
		{
			widgets = GetComponentsInChildren<UIWidget>(true);
		}
		foreach (UIWidget widget in widgets)
		{
			widget.alpha = alpha;
		}
	}
}
