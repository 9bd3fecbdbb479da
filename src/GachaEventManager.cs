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

	/// <summary>What the event does: makes some items come more often, promises a rarity to a buy of several draws, or adds free draws to one.</summary>
	public enum GACHA_EVENT_TYPE
	{
		TYPE_WEIGHT,
		TYPE_HIT,
		TYPE_REWARD,
	}

	/// <summary>What the event does to one gacha.</summary>
	public class GachaEventDataBase
	{
		public string _gachaId;
	}

	/// <summary>The items of the class (9: of every class) come more often: those of the rarity times _colorFactor, those of the part times _partFactor.</summary>
	public class GachaEventWeightData : GachaEventDataBase
	{
		public int _class;
		public EnumRareLevel _color;
		public PART _part;
		public float _colorFactor;
		public float _partFactor;
	}

	/// <summary>A buy of _number draws gives at least one item of the rarity or better.</summary>
	public class GachaEventHitData : GachaEventDataBase
	{
		public int _number;
		public EnumRareLevel _color;
	}

	/// <summary>A buy of _buyCount draws gives _freeCount draws more.</summary>
	public class GachaEventRewardData : GachaEventDataBase
	{
		public int _buyCount;
		public int _freeCount;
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

		/// <summary>Days, then hh:mm:ss, e.g. "2d 03:04:05"; hh:mm:ss alone within the last day.</summary>
		public string TimeLeft
		{
			get
			{
				TimeSpan left = Left;
				string time = string.Format("{0:00}:{1:00}:{2:00}", left.Hours, left.Minutes, left.Seconds);
				return left.Days > 0 ? left.Days + "d " + time : time;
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
		public GACHA_EVENT_TYPE _gachaEventType;
		public List<GachaEventDataBase> _gachaEventDatas = new List<GachaEventDataBase>();

		/// <summary>What the event does to the gacha, or null when it leaves it as it is.</summary>
		public GachaEventDataBase GetGachaEventDataById(string gachaId)
		{
			return _gachaEventDatas.Find(data => data._gachaId == gachaId);
		}
	}

	public static GachaEventManager Instance { get; private set; }

	public GachaEvent CurrentEvent = new GachaEvent();
	public GACHA_REQUEST_SOURCE GetConfigDataSource;

	private readonly EventHandlers<GACHA_NOTIFICATION_TYPE> _handlers = new EventHandlers<GACHA_NOTIFICATION_TYPE>();
	private bool _requested;

	void Awake()
	{
		Instance = this;
	}

	public void RegisterEvent(GACHA_NOTIFICATION_TYPE type, Action handler)
	{
		_handlers.Register(type, handler);
	}

	public void UnRegisterEvent(GACHA_NOTIFICATION_TYPE type, Action handler)
	{
		_handlers.UnRegister(type, handler);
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
			LoadEventDatas(state);
			if (wasActive && !CurrentEvent.IsActive)
			{
				_handlers.Raise(GACHA_NOTIFICATION_TYPE.ON_EVENTEND);
			}
		}
		_handlers.Raise(answer);
	}

	// The event's type ("weight", "hit" or "reward") and what it does to each gacha ("gachas": for
	// weight {"gacha_id", "class", "color", "part", "color_factor", "part_factor"}, for hit
	// {"gacha_id", "number", "color"}, for reward {"gacha_id", "buy_count", "free_count"}; colors are
	// rarities from 0, parts PART names).
	private void LoadEventDatas(Hashtable state)
	{
		string type = state["event_type"] as string;
		CurrentEvent._gachaEventType = type == "hit" ? GACHA_EVENT_TYPE.TYPE_HIT : type == "reward" ? GACHA_EVENT_TYPE.TYPE_REWARD : GACHA_EVENT_TYPE.TYPE_WEIGHT;
		CurrentEvent._gachaEventDatas.Clear();
		ArrayList gachas = state["gachas"] as ArrayList;
		if (gachas == null)
		{
			return;
		}
		foreach (Hashtable entry in gachas)
		{
			GachaEventDataBase data;
			switch (CurrentEvent._gachaEventType)
			{
				case GACHA_EVENT_TYPE.TYPE_HIT:
					GachaEventHitData hit = new GachaEventHitData();
					hit._number = Convert.ToInt32(entry["number"]);
					hit._color = (EnumRareLevel)Convert.ToInt32(entry["color"]);
					data = hit;
					break;
				case GACHA_EVENT_TYPE.TYPE_REWARD:
					GachaEventRewardData reward = new GachaEventRewardData();
					reward._buyCount = Convert.ToInt32(entry["buy_count"]);
					reward._freeCount = Convert.ToInt32(entry["free_count"]);
					data = reward;
					break;
				default:
					GachaEventWeightData weight = new GachaEventWeightData();
					weight._class = Convert.ToInt32(entry["class"]);
					weight._color = (EnumRareLevel)Convert.ToInt32(entry["color"]);
					weight._part = (PART)Enum.Parse(typeof(PART), (string)entry["part"]);
					weight._colorFactor = Convert.ToSingle(entry["color_factor"]);
					weight._partFactor = Convert.ToSingle(entry["part_factor"]);
					data = weight;
					break;
			}
			data._gachaId = (string)entry["gacha_id"];
			CurrentEvent._gachaEventDatas.Add(data);
		}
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
		if (CurrentEvent.IsActive && _handlers.TimeIsOut(CurrentEvent._eventTimer.Left, GACHA_NOTIFICATION_TYPE.ON_EVENT_TIMELEFT_UPDATED))
		{
			CurrentEvent.IsActive = false;
			_handlers.Raise(GACHA_NOTIFICATION_TYPE.ON_EVENTEND);
		}
	}
}
