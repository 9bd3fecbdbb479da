// Replacement of the NGUI UI toolkit's value controls (UICheckbox, UIProgressBar, UISlider, UIScrollBar):
// each keeps its value; a checkbox that changes tells its receiver. Nothing is drawn.
using UnityEngine;

/// <summary>
/// A box that is checked or not. Setting isChecked to a new value sends functionName(bool) to
/// eventReceiver, as the screens' tab handlers expect ("setting isChecked triggers it" in
/// UILeaderBoard and UIPvPEnter); setting the value it already has sends nothing.
/// </summary>
public class UICheckbox : MonoBehaviour
{
	[SerializeField] private bool _isChecked = true;

	/// <summary>The object told of a change, set as the screen's prefab sets it; none when null.</summary>
	public GameObject eventReceiver;
	public string functionName = "OnActivate";
	/// <summary>
	/// When set, checking this box unchecks the other boxes under that root, as a row of tabs does (a
	/// property, so that a screen's blank widgets leave it unset).
	/// </summary>
	public Transform radioButtonRoot { get; set; }

	public bool isChecked
	{
		get { return _isChecked; }
		set
		{
			if (_isChecked == value) return;
			_isChecked = value;
			if (value && radioButtonRoot != null)
			{
				foreach (UICheckbox other in radioButtonRoot.GetComponentsInChildren<UICheckbox>(true))
				{
					if (other != this) other.isChecked = false;
				}
			}
			if (eventReceiver != null && !string.IsNullOrEmpty(functionName))
			{
				eventReceiver.SendMessage(functionName, _isChecked, SendMessageOptions.DontRequireReceiver);
			}
		}
	}

	// A tap turns it over; a tap on a checked box of a radio row leaves it checked.
	void OnClick()
	{
		if (radioButtonRoot != null && isChecked) return;
		isChecked = !isChecked;
	}
}

/// <summary>Base of the controls that show a value between 0 and 1.</summary>
public abstract class UIProgressBar : UIWidgetContainer
{
}

/// <summary>A bar filled to its value, from 0 to 1; foreground is the part that fills.</summary>
public class UISlider : UIProgressBar
{
	public Transform foreground;
	[SerializeField] private float _sliderValue = 1f;

	public float sliderValue
	{
		get { return _sliderValue; }
		set { _sliderValue = Mathf.Clamp01(value); }
	}
}

/// <summary>
/// A scroll bar: scrollValue is where the view is, from 0 (start) to 1 (end), and barSize the part of
/// the content that the view shows, from 0 to 1.
/// </summary>
public class UIScrollBar : UIProgressBar
{
	[SerializeField] private float _scrollValue;
	[SerializeField] private float _barSize = 1f;

	public float scrollValue
	{
		get { return _scrollValue; }
		set { _scrollValue = Mathf.Clamp01(value); }
	}

	public float barSize
	{
		get { return _barSize; }
		set { _barSize = Mathf.Clamp01(value); }
	}
}
