using UnityEngine;

/// <summary>
/// Tiles its children one after another, _spacing apart, leaving no gap for a child that is hidden,
/// so a row of tab buttons closes up when some of them are switched off.
/// </summary>
public class UITilePosition : MonoBehaviour
{
	public Vector3 _spacing = new Vector3(0f, -80f, 0f);

	/// <summary>Places the active children in their order, the first at the origin.</summary>
	public void StartNewPositionsWithUICheck()
	{
		int index = 0;
		foreach (Transform child in transform)
		{
			if (child.gameObject.activeSelf)
			{
				child.localPosition = _spacing * index;
				index++;
			}
		}
	}
}
