using UnityEngine;

/// <summary>A tab: switching to it shows its page and hides the other tabs' pages.</summary>
public class TabButton : MonoBehaviour
{
	public GameObject _page;
	public TabButton[] _others;

	public void onSwitch()
	{
		foreach (TabButton other in _others)
		{
			other._page.SetActive(false);
		}
		_page.SetActive(true);
	}
}
