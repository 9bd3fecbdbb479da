using UnityEngine;

/// <summary>A row of tabs of which one is selected: SelectedTab is its index, the first (0) at the start.</summary>
public class UITabGroup : MonoBehaviour
{
	public int SelectedTab;
}
