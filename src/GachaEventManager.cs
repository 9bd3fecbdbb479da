using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using zenmetor.Telbeto;

/// <summary>
/// The gacha event: for a while the gacha gives more. Its state comes from the server; the screens
/// hear of it, of each second of the countdown and of its end through the events they register.
/// </summary>
public class GachaEventManager : MonoBehaviour
{
	public enum GACHA_NOTIFICATION_TYPE
	{
		ON_GET_STATE_DATA,
		ON_GET_CONFIG_DATA,
		ON_EVENT_TIMELEFT_UPDATED,
		ON_EVENTEND,
	}

	/// <summary>Which town control asked for the event's config, so that the answer opens the gacha screen on the right page.</summary>
	public enum GACHA_REQUEST_SOURCE
	{
		TOWN_UI_MENU_BAR,
		TOWN_UI_POPUP,
		TOWN_UI_TIP,
	}

	/// <summary>The countdown to the event's end.</summary>
	public class EventTimer
	{
		public DateTime _endTime;

		public TimeSpan Left
		{
			get
			{
				TimeSpan left = _endTime - DateTime.UtcNow;
				return left < TimeSpan.Zero ? TimeSpan.Zero : left;
			}
		}

		/// <summary>Hours in all, then mm:ss.</summary>
		public string TimeLeft2
		{
			get { return string.Format("{0:00}:{1:00}:{2:00}", (int)Left.TotalHours, Left.Minutes, Left.Seconds); }
		}
	}

	public class GachaEvent
	{
		public string _eventId;
		public bool IsActive;
		public EventTimer _eventTimer = new EventTimer();
	}

	public static GachaEventManager Instance { get; private set; }

	public GachaEvent CurrentEvent = new GachaEvent();
	public GACHA_REQUEST_SOURCE GetConfigDataSource;

	private readonly Dictionary<GACHA_NOTIFICATION_TYPE, Action> _handlers = new Dictionary<GACHA_NOTIFICATION_TYPE, Action>();
	private float _tick;
	private bool _requested;

	void Awake()
	{
		Instance = this;
	}

	public void RegisterEvent(GACHA_NOTIFICATION_TYPE type, Action handler)
	{
		Action handlers;
		_handlers.TryGetValue(type, out handlers);
		_handlers[type] = handlers + handler;
	}

	public void UnRegisterEvent(GACHA_NOTIFICATION_TYPE type, Action handler)
	{
		Action handlers;
		if (_handlers.TryGetValue(type, out handlers))
		{
			_handlers[type] = handlers - handler;
		}
	}

	private void Raise(GACHA_NOTIFICATION_TYPE type)
	{
		Action handlers;
		if (_handlers.TryGetValue(type, out handlers) && handlers != null)
		{
			handlers();
		}
	}

	/// <summary>Asks the server whether the event runs; ON_GET_STATE_DATA follows.</summary>
	public void RequestEventState()
	{
		Utils.CustomGameServerMessage("{\"messageType\":\"gacha\",\"op_type\":\"event_state\"}", GameManager.Instance.CGSID, delegate(CustomGameServerMessageMessage cgsmm)
		{
			OnEventData(cgsmm, GACHA_NOTIFICATION_TYPE.ON_GET_STATE_DATA);
		});
	}

	/// <summary>Asks the server for the event, for the gacha screen that GetConfigDataSource opens; ON_GET_CONFIG_DATA follows.</summary>
	public void RequestEventConfig()
	{
		Utils.CustomGameServerMessage("{\"messageType\":\"gacha\",\"op_type\":\"event_config\"}", GameManager.Instance.CGSID, delegate(CustomGameServerMessageMessage cgsmm)
		{
			OnEventData(cgsmm, GACHA_NOTIFICATION_TYPE.ON_GET_CONFIG_DATA);
		});
	}

	// A failed request leaves the event as it was known, and is still answered, so that the screen
	// waiting for it goes on.
	private void OnEventData(CustomGameServerMessageMessage cgsmm, GACHA_NOTIFICATION_TYPE answer)
	{
		if (cgsmm.succeeded)
		{
			Hashtable state = (Hashtable)Zenmetor.Utils.EW3Json.jsonDecode(cgsmm.response.payload);
			bool wasActive = CurrentEvent.IsActive;
			CurrentEvent._eventId = (string)state["event_id"];
			CurrentEvent.IsActive = (bool)state["active"];
			CurrentEvent._eventTimer._endTime = DateTime.UtcNow.AddSeconds(Convert.ToDouble(state["time_left"]));
			if (wasActive && !CurrentEvent.IsActive)
			{
				Raise(GACHA_NOTIFICATION_TYPE.ON_EVENTEND);
			}
		}
		Raise(answer);
	}

	// The state is asked for once signed in; then once a second while the event runs, the
	// countdown, then its end.
	void Update()
	{
		if (!_requested && Gluon.Instance.IsAuthenticated())
		{
			_requested = true;
			RequestEventState();
		}
		if (!CurrentEvent.IsActive)
		{
			return;
		}
		_tick += Time.deltaTime;
		if (_tick < 1f)
		{
			return;
		}
		_tick = 0f;
		if (CurrentEvent._eventTimer.Left > TimeSpan.Zero)
		{
			Raise(GACHA_NOTIFICATION_TYPE.ON_EVENT_TIMELEFT_UPDATED);
			return;
		}
		CurrentEvent.IsActive = false;
		Raise(GACHA_NOTIFICATION_TYPE.ON_EVENTEND);
	}
}
