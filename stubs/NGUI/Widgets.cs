// Replacement of the NGUI UI toolkit's widgets (UIRect, UIWidgetContainer, UIWidget, UILabel, UISprite,
// UITexture): each keeps its state (text, sprite name, texture, colour, alpha, depth, fill); nothing is drawn.
using UnityEngine;

/// <summary>Base of everything that takes up room on the UI: widgets and panels.</summary>
public abstract class UIRect : MonoBehaviour
{
}

/// <summary>Base of the scripts that hold or control widgets: buttons, grids, progress bars.</summary>
public abstract class UIWidgetContainer : MonoBehaviour
{
}

/// <summary>A piece of the UI with a colour and a drawing order.</summary>
public class UIWidget : UIRect
{
	[SerializeField] private Color _color = Color.white;
	[SerializeField] private int _depth;

	public Color color
	{
		get { return _color; }
		set { _color = value; }
	}

	/// <summary>The colour's alpha.</summary>
	public float alpha
	{
		get { return _color.a; }
		set { _color.a = Mathf.Clamp01(value); }
	}

	public int depth
	{
		get { return _depth; }
		set { _depth = value; }
	}

	public Transform cachedTransform { get { return transform; } }

	// Sizes the widget to its art's pixels; there are no pixels here, so its scale stays as it is.
	public virtual void MakePixelPerfect() { }
}

/// <summary>A text widget.</summary>
public class UILabel : UIWidget
{
	[SerializeField] private string _text = string.Empty;
	[SerializeField] private int _lineHeight;

	/// <summary>The text shown; never null.</summary>
	public string text
	{
		get { return _text; }
		set { _text = value ?? string.Empty; }
	}

	public int lineHeight
	{
		get { return _lineHeight; }
		set { _lineHeight = value; }
	}
}

/// <summary>A widget showing one sprite of an atlas by its name.</summary>
public class UISprite : UIWidget
{
	/// <summary>The data of a sprite in its atlas; outer is its rectangle in the atlas, in pixels.</summary>
	public class AtlasSprite
	{
		public Rect outer;
	}

	[SerializeField] private string _spriteName = string.Empty;
	[SerializeField] private float _fillAmount = 1f;

	public string spriteName
	{
		get { return _spriteName; }
		set { _spriteName = value ?? string.Empty; }
	}

	/// <summary>How much of the sprite is filled, from 0 to 1.</summary>
	public float fillAmount
	{
		get { return _fillAmount; }
		set { _fillAmount = Mathf.Clamp01(value); }
	}

	/// <summary>
	/// There are no atlases here: every sprite is a blank placeholder one pixel square, so code that
	/// sizes a widget to its sprite gets a unit size.
	/// </summary>
	public AtlasSprite GetAtlasSprite()
	{
		var sprite = new AtlasSprite();
		sprite.outer = new Rect(0f, 0f, 1f, 1f);
		return sprite;
	}
}

/// <summary>A widget showing a whole texture.</summary>
public class UITexture : UIWidget
{
	[SerializeField] private Texture _mainTexture;

	public Texture mainTexture
	{
		get { return _mainTexture; }
		set { _mainTexture = value; }
	}
}
