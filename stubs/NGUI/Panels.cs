// Replacement of the NGUI UI toolkit's panels and scrolling (UIDrawCall, UIPanel, UIDraggablePanel,
// SpringPanel): a panel's visible area (clipRange) and a scrolled panel's position are kept and moved
// as NGUI moves them; springs arrive at once. Nothing is drawn and nothing is dragged by a pointer.
using UnityEngine;

/// <summary>Nothing is drawn here, so of NGUI's draw calls only the clipping modes remain.</summary>
public static class UIDrawCall
{
	public enum Clipping { None, SoftClip }
}

/// <summary>
/// A panel holds widgets. A clipping panel shows only the area clipRange (centre x, y and width z,
/// height w, in the panel's own space), less clipSoftness at each edge when the clip is soft.
/// </summary>
public class UIPanel : UIRect
{
	public UIDrawCall.Clipping clipping = UIDrawCall.Clipping.None;
	public Vector4 clipRange;
	public Vector2 clipSoftness;

	public Transform cachedTransform { get { return transform; } }

	// The visible area in the panel's space; false when the panel does not clip, so has no such area.
	internal bool GetView(out Vector3 min, out Vector3 max)
	{
		min = max = Vector3.zero;
		if (clipping == UIDrawCall.Clipping.None) return false;
		float halfWidth = clipRange.z * 0.5f, halfHeight = clipRange.w * 0.5f;
		if (clipping == UIDrawCall.Clipping.SoftClip)
		{
			halfWidth -= clipSoftness.x;
			halfHeight -= clipSoftness.y;
		}
		halfWidth = Mathf.Max(0f, halfWidth);
		halfHeight = Mathf.Max(0f, halfHeight);
		min = new Vector3(clipRange.x - halfWidth, clipRange.y - halfHeight, 0f);
		max = new Vector3(clipRange.x + halfWidth, clipRange.y + halfHeight, 0f);
		return true;
	}

	// Moves the panel with its content while the visible area stays where it is: the clip range moves
	// back by as much in the panel's own space. This is how a panel scrolls.
	internal void MoveBy(Vector3 delta)
	{
		transform.localPosition = transform.localPosition + delta;
		clipRange.x -= delta.x;
		clipRange.y -= delta.y;
	}
}

/// <summary>
/// A clipping panel whose content scrolls: it moves its panel so that the content shows through the
/// panel's visible area. scale says on which axes it scrolls (0 stops an axis).
/// </summary>
[RequireComponent(typeof(UIPanel))]
public class UIDraggablePanel : MonoBehaviour
{
	public delegate void OnDragFinished();

	/// <summary>The box around the content, in the panel's own space.</summary>
	public struct ContentBounds
	{
		public Vector3 min, max;

		public Vector3 size { get { return max - min; } }
		public Vector3 center { get { return (min + max) * 0.5f; } }
	}

	public Vector3 scale = Vector3.one;
	/// <summary>Called when a drag of the content ends.</summary>
	public OnDragFinished onDragFinished;

	public UIPanel panel { get { return GetComponent<UIPanel>(); } }

	/// <summary>
	/// The box around the active objects under the panel (scroll bars left out). A child of a grid
	/// counts as its whole cell, so a column of n rows is n cells high; any other object counts as
	/// its position, as nothing here has a drawn size.
	/// </summary>
	public ContentBounds bounds
	{
		get
		{
			var b = new ContentBounds();
			bool any = false;
			foreach (Transform child in transform) AddToBounds(child, ref b, ref any);
			return b;
		}
	}

	/// <summary>Moves the content by the offset; the visible area stays where it is.</summary>
	public void MoveRelative(Vector3 relative)
	{
		UIPanel p = panel;
		if (p != null) p.MoveBy(relative);
		else transform.localPosition = transform.localPosition + relative;
	}

	/// <summary>
	/// Moves the content back inside the visible area: content smaller than the area goes to its top
	/// and left, bigger content leaves no gap at either end. At once when instant, else by a spring.
	/// True when the content had to move.
	/// </summary>
	public bool RestrictWithinBounds(bool instant)
	{
		UIPanel p = panel;
		Vector3 viewMin, viewMax;
		if (p == null || !p.GetView(out viewMin, out viewMax)) return false;
		ContentBounds b = bounds;
		Vector3 offset = Vector3.zero;
		if (scale.x != 0f) offset.x = ConstrainAxis(b.min.x, b.max.x, viewMin.x, viewMax.x, false);
		if (scale.y != 0f) offset.y = ConstrainAxis(b.min.y, b.max.y, viewMin.y, viewMax.y, true);
		if (offset.magnitude < 0.001f) return false;
		if (instant) MoveRelative(offset);
		else SpringPanel.Begin(gameObject, transform.localPosition + offset, 13f);
		return true;
	}

	/// <summary>
	/// Scrolls to the given amounts, from 0 to 1 on each axis: 0 shows the content's left (x) or top
	/// (y) edge, 1 its right or bottom edge. No scroll bar is tied to the panel here, so there are no
	/// scroll bars to update whatever updateScrollbars says.
	/// </summary>
	public void SetDragAmount(float x, float y, bool updateScrollbars)
	{
		UIPanel p = panel;
		Vector3 viewMin, viewMax;
		if (p == null || !p.GetView(out viewMin, out viewMax)) return;
		ContentBounds b = bounds;
		Vector3 delta = Vector3.zero;
		if (scale.x != 0f)
		{
			float range = Mathf.Max(0f, b.size.x - (viewMax.x - viewMin.x));
			delta.x = viewMin.x - (b.min.x + range * Mathf.Clamp01(x));
		}
		if (scale.y != 0f)
		{
			float range = Mathf.Max(0f, b.size.y - (viewMax.y - viewMin.y));
			delta.y = viewMax.y - (b.max.y - range * Mathf.Clamp01(y));
		}
		MoveRelative(delta);
	}

	/// <summary>Scrolls back to the content's top left.</summary>
	public void ResetPosition()
	{
		SetDragAmount(0f, 0f, false);
	}

	// How far content [contentMin, contentMax] must move on one axis to sit in the view: content that
	// fits goes to the view's start (its top when startAtMax, else its left); bigger content is moved
	// so that it leaves no gap at either end.
	private static float ConstrainAxis(float contentMin, float contentMax, float viewMin, float viewMax, bool startAtMax)
	{
		if (contentMax - contentMin <= viewMax - viewMin) return startAtMax ? viewMax - contentMax : viewMin - contentMin;
		if (contentMin > viewMin) return viewMin - contentMin;
		if (contentMax < viewMax) return viewMax - contentMax;
		return 0f;
	}

	private void AddToBounds(Transform t, ref ContentBounds b, ref bool any)
	{
		if (!t.gameObject.activeSelf || t.GetComponent<UIScrollBar>() != null) return;
		Vector3 half = Vector3.zero;
		UIGrid grid = t.parent.GetComponent<UIGrid>();
		if (grid != null) half = new Vector3(grid.cellWidth * 0.5f, grid.cellHeight * 0.5f, 0f);
		Include(ToPanelSpace(t.parent, t.localPosition - half), ref b, ref any);
		Include(ToPanelSpace(t.parent, t.localPosition + half), ref b, ref any);
		foreach (Transform child in t) AddToBounds(child, ref b, ref any);
	}

	// A point of the given space, in the panel's own space.
	private Vector3 ToPanelSpace(Transform space, Vector3 p)
	{
		for (Transform c = space; c != null && c != transform; c = c.parent)
		{
			p = c.localPosition + c.localRotation * Vector3.Scale(c.localScale, p);
		}
		return p;
	}

	private static void Include(Vector3 p, ref ContentBounds b, ref bool any)
	{
		if (!any)
		{
			b.min = b.max = p;
			any = true;
			return;
		}
		b.min = new Vector3(Mathf.Min(b.min.x, p.x), Mathf.Min(b.min.y, p.y), Mathf.Min(b.min.z, p.z));
		b.max = new Vector3(Mathf.Max(b.max.x, p.x), Mathf.Max(b.max.y, p.y), Mathf.Max(b.max.z, p.z));
	}
}

/// <summary>
/// Springs a panel to a position. Here a spring arrives at once: Begin puts the panel at its target,
/// and onFinished is called on the next frame, as the callers set it right after Begin.
/// </summary>
public class SpringPanel : MonoBehaviour
{
	public delegate void OnFinished();

	public Vector3 target = Vector3.zero;
	public float strength = 10f;
	public OnFinished onFinished;

	/// <summary>Springs the object's panel to the local position pos, adding the spring if needed.</summary>
	public static SpringPanel Begin(GameObject go, Vector3 pos, float strength)
	{
		SpringPanel spring = go.GetComponent<SpringPanel>();
		if (spring == null) spring = go.AddComponent<SpringPanel>();
		spring.target = pos;
		spring.strength = strength;
		UIPanel panel = go.GetComponent<UIPanel>();
		if (panel != null) panel.MoveBy(pos - go.transform.localPosition);
		else go.transform.localPosition = pos;
		spring.enabled = true;
		return spring;
	}

	void Update()
	{
		// The panel got to its target when the spring began: the spring is done.
		enabled = false;
		if (onFinished != null) onFinished();
	}
}
