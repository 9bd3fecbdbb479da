// Replacement of the NGUI UI toolkit's layout scripts (UIGrid, UIAnchor, UIStretch): the grid lays out
// its children in cells; anchors and stretches only hold their camera, as there is no screen to fit.
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Lays out its active children, sorted by name, one cell apart: in a column (cellHeight apart,
/// going down) or, for a grid arranged horizontally like the stores' item rows, in a row (cellWidth
/// apart, going right).
/// </summary>
public class UIGrid : UIWidgetContainer
{
	public enum Arrangement { Horizontal, Vertical }

	public Arrangement arrangement = Arrangement.Vertical;
	public float cellWidth = 200f;
	public float cellHeight = 200f;
	/// <summary>Set to lay the children out again at the next frame.</summary>
	public bool repositionNow;

	public void Reposition()
	{
		var children = new List<Transform>();
		foreach (Transform child in transform)
		{
			if (child.gameObject.activeSelf) children.Add(child);
		}
		// Ordinal order, so "~..." sorts after names made of letters and digits.
		children.Sort((a, b) => string.CompareOrdinal(a.name, b.name));
		for (int i = 0; i < children.Count; i++)
		{
			children[i].localPosition = arrangement == Arrangement.Horizontal
				? new Vector3(i * cellWidth, 0f, 0f)
				: new Vector3(0f, -i * cellHeight, 0f);
		}
	}

	void Update()
	{
		if (!repositionNow) return;
		repositionNow = false;
		Reposition();
	}
}

/// <summary>
/// Keeps its object at a side or corner of the screen as the camera sees it. There is no screen, so
/// the object stays where it is put; the camera is kept for the scripts that set it, and at the start
/// an anchor with none takes the camera that draws it (the nearest one above it).
/// </summary>
public class UIAnchor : MonoBehaviour
{
	public Camera uiCamera;

	void Start()
	{
		for (Transform t = transform; uiCamera == null && t != null; t = t.parent)
		{
			uiCamera = t.GetComponent<Camera>();
		}
	}
}

/// <summary>
/// Stretches its widget to the screen as the camera sees it. There is no screen, so the widget keeps
/// its size; the camera is kept for the scripts that set it.
/// </summary>
public class UIStretch : MonoBehaviour
{
	public Camera uiCamera;
}
