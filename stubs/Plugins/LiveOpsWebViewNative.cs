// Stand-in for the LiveOps native web view plugin: there is no web view on this machine, so a page it
// is asked to load is not shown; the request is recorded in Analytics.Events and the view counts as
// the active one until DeactivateUI.
using UnityEngine;

public class LiveOpsWebViewNative : MonoBehaviour
{
	private static LiveOpsWebViewNative _active;

	/// <summary>Closes the web view that is up, if any.</summary>
	public static void DeactivateUI()
	{
		if (_active == null) return;
		_active = null;
		Analytics.Record("LiveOpsWebView", "DeactivateUI");
	}

	public void LoadWebView(string url)
	{
		_active = this;
		Analytics.Record("LiveOpsWebView", "LoadWebView " + url + " (no web view on this machine)");
	}
}
