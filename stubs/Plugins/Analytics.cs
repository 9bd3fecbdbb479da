// Stand-in for the analytics plugins' shared side (AStats: the Flurry and Kontagent sessions): nothing
// is sent anywhere; every session, event and service call that the game reports to a plugin is kept
// as one line in Analytics.Events, in order, where tests read it.
using System.Collections.Generic;

/// <summary>The one recorder of the plugin stand-ins: "Service: what it was told".</summary>
public static class Analytics
{
	private static readonly List<string> _events = new List<string>();

	/// <summary>Every line recorded since the start (or the last Clear), oldest first.</summary>
	public static IList<string> Events
	{
		get { return _events.AsReadOnly(); }
	}

	/// <summary>Test hook: forgets the lines recorded so far.</summary>
	public static void Clear()
	{
		_events.Clear();
	}

	internal static void Record(string service, string what)
	{
		_events.Add(service + ": " + what);
	}
}

/// <summary>The sessions of the analytics services the game starts and ends.</summary>
public static class AStats
{
	public static readonly Session Flurry = new Session("Flurry");
	public static readonly Session Kontagent = new Session("Kontagent");

	/// <summary>One service's session: open between StartSession and EndSession.</summary>
	public sealed class Session
	{
		private readonly string _service;
		private bool _open;
		private bool _started;

		internal Session(string service)
		{
			_service = service;
		}

		/// <summary>True once a session has been started: the service initializes at its first one.</summary>
		internal bool HasStarted
		{
			get { return _started; }
		}

		// A second start of an open session (or end of a closed one) changes nothing, as in the SDKs.
		public void StartSession()
		{
			if (_open) return;
			_open = true;
			_started = true;
			Analytics.Record(_service, "StartSession");
		}

		public void EndSession()
		{
			if (!_open) return;
			_open = false;
			Analytics.Record(_service, "EndSession");
		}
	}
}
