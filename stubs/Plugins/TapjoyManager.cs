// Stand-in for the Tapjoy plugin's manager: there is no Tapjoy offerwall on this machine, so opening it
// shows nothing; the request is recorded in Analytics.Events.
public static class TapjoyManager
{
	public static void OpenOfferwall()
	{
		Analytics.Record("Tapjoy", "OpenOfferwall (no offerwall on this machine)");
	}
}
