// Replacement of the NGUI UI toolkit's buttons and click events (UIButtonColor, UIButton, UIImageButton,
// UIButtonMessage, UIButtonScale, UIEventListener): a click reaches its handler by name as NGUI sends
// it; a disabled button ignores clicks. Nothing is drawn and there is no pointer: the host sends
// OnClick (or OnDrag) to the button's object, as a tap would.
using UnityEngine;

/// <summary>Base of the buttons that tint their widget when hovered or pressed.</summary>
public class UIButtonColor : UIWidgetContainer
{
}

/// <summary>A button that can be switched off; a switched-off button takes no clicks.</summary>
public class UIButton : UIButtonColor
{
	[SerializeField] private bool _isEnabled = true;

	public bool isEnabled
	{
		get { return _isEnabled; }
		set { _isEnabled = value; }
	}
}

/// <summary>A button drawn with normal, hover, pressed and disabled sprites; switched off it takes no clicks.</summary>
public class UIImageButton : MonoBehaviour
{
	[SerializeField] private bool _isEnabled = true;

	public bool isEnabled
	{
		get { return _isEnabled; }
		set { _isEnabled = value; }
	}
}

/// <summary>
/// Sends a click on its object on to a method by name: target's functionName gets the clicked object.
/// </summary>
public class UIButtonMessage : MonoBehaviour
{
	/// <summary>
	/// Whether a click may be forwarded while another button's handler is still running; when false,
	/// a click that a handler causes on another button is dropped.
	/// </summary>
	public static bool _allowMulti = true;

	private static bool _forwarding;

	/// <summary>The object whose scripts get the message; this object when null.</summary>
	public GameObject target;
	public string functionName;

	void OnClick()
	{
		if (!enabled || string.IsNullOrEmpty(functionName) || !ButtonIsEnabled()) return;
		if (_forwarding && !_allowMulti) return;
		GameObject receiver = target != null ? target : gameObject;
		bool outer = !_forwarding;
		_forwarding = true;
		try
		{
			receiver.SendMessage(functionName, gameObject, SendMessageOptions.DontRequireReceiver);
		}
		finally
		{
			if (outer) _forwarding = false;
		}
	}

	// A button on the same object that is switched off swallows the click.
	private bool ButtonIsEnabled()
	{
		UIButton button = GetComponent<UIButton>();
		if (button != null && !button.isEnabled) return false;
		UIImageButton imageButton = GetComponent<UIImageButton>();
		return imageButton == null || imageButton.isEnabled;
	}
}

/// <summary>
/// The scale a button takes while hovered or pressed, and how long it takes to get there. No pointer
/// hovers or presses here, so the button keeps its own scale; these are its settings.
/// </summary>
public class UIButtonScale : MonoBehaviour
{
	public Vector3 hover = new Vector3(1.1f, 1.1f, 1.1f);
	public Vector3 pressed = new Vector3(1.05f, 1.05f, 1.05f);
	public float duration = 0.2f;
}

/// <summary>Passes the clicks and drags on its object to the delegates that scripts set.</summary>
public class UIEventListener : MonoBehaviour
{
	public delegate void VoidDelegate(GameObject go);
	public delegate void VectorDelegate(GameObject go, Vector2 delta);

	public VoidDelegate onClick;
	public VectorDelegate onDrag;

	/// <summary>The listener of the object, added the first time it is asked for.</summary>
	public static UIEventListener Get(GameObject go)
	{
		UIEventListener listener = go.GetComponent<UIEventListener>();
		if (listener == null) listener = go.AddComponent<UIEventListener>();
		return listener;
	}

	void OnClick()
	{
		if (onClick != null) onClick(gameObject);
	}

	void OnDrag(Vector2 delta)
	{
		if (onDrag != null) onDrag(gameObject, delta);
	}
}
