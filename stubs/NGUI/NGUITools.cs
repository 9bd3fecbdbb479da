// Replacement of the NGUI UI toolkit's NGUITools: adding a copy of a prefab under a parent, destroying
// an object, switching one on or off.
using UnityEngine;

public static class NGUITools
{
	/// <summary>
	/// A copy of the prefab, named as the prefab, placed under the parent (at the top of the scene
	/// when parent is null) at the parent's origin with no rotation and unit scale, on the parent's
	/// layer.
	/// </summary>
	public static GameObject AddChild(GameObject parent, GameObject prefab)
	{
		var go = Object.Instantiate(prefab) as GameObject;
		go.name = prefab.name;
		if (parent != null)
		{
			Transform t = go.transform;
			t.parent = parent.transform;
			t.localPosition = Vector3.zero;
			t.localRotation = Quaternion.identity;
			t.localScale = Vector3.one;
			go.layer = parent.layer;
		}
		return go;
	}

	/// <summary>
	/// The game's own form of AddChild, with a flag that every caller passes as true; the child is
	/// made as by the two-argument form.
	/// </summary>
	public static GameObject AddChild(GameObject parent, GameObject prefab, bool flag)
	{
		return AddChild(parent, prefab);
	}

	/// <summary>
	/// Destroys the object at the end of the frame. A GameObject leaves its parent at once, so a grid
	/// laid out before then no longer counts it; one that was not active in its parent's tree is
	/// switched off first, so leaving the parent does not wake it up.
	/// </summary>
	public static void Destroy(Object obj)
	{
		if (!obj) return;
		var go = obj as GameObject;
		if (go != null)
		{
			if (!go.activeInHierarchy) go.SetActive(false);
			go.transform.parent = null;
		}
		Object.Destroy(obj);
	}

	public static void SetActive(GameObject go, bool state)
	{
		go.SetActive(state);
	}
}
