using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using zenmetor.Telbeto;

/// <summary>
/// The first-pay event: for a while after the player starts, the first app-store purchase brings
/// extra rewards. The state and the rewards come from the server; the screens hear of them, of
/// each second of the countdown and of its end through the events they register.
/// </summary>
public class FirstPayEventManager : MonoBehaviour
{
	public enum FIRSTPAY_EVENTTYPE
	{
		ON_GET_REWARD_DATA,
		ON_GET_STATE_DATA,
		ON_EVENT_TIMELEFT_UPDATED,
		ON_EVENTEND,
	}

	public class RewardItem
	{
		public string _itemId;
		public int _itemCount;
	}

	public class RewardData
	{
		public string _iapId;
		public List<RewardItem> _rewardItemList = new List<RewardItem>();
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

		/// <summary>Days and hh:mm:ss.</summary>
		public string TimeLeft
		{
			get { return Left.Days + "d " + TimeUtils.GetTimeString(Left); }
		}

		/// <summary>Hours in all, then mm:ss.</summary>
		public string TimeLeft2
		{
			get { return string.Format("{0:00}:{1:00}:{2:00}", (int)Left.TotalHours, Left.Minutes, Left.Seconds); }
		}
	}

	public class FirstPayEvent
	{
		public string _eventId;
		public bool IsActive;
		public EventTimer _eventTimer = new EventTimer();
	}

	public static FirstPayEventManager Instance { get; private set; }

	public FirstPayEvent CurrentEvent = new FirstPayEvent();

	private readonly Dictionary<string, RewardData> _rewards = new Dictionary<string, RewardData>();
	private readonly EventHandlers<FIRSTPAY_EVENTTYPE> _handlers = new EventHandlers<FIRSTPAY_EVENTTYPE>();
	private bool _requested;

	void Awake()
	{
		Instance = this;
	}

	public void RegisterEvent(FIRSTPAY_EVENTTYPE type, Action handler)
	{
		_handlers.Register(type, handler);
	}

	public void UnRegisterEvent(FIRSTPAY_EVENTTYPE type, Action handler)
	{
		_handlers.UnRegister(type, handler);
	}

	/// <summary>The rewards of the app-store product, or null when it has none.</summary>
	public RewardData GetRewardDataById(string iapId)
	{
		RewardData data;
		return _rewards.TryGetValue(iapId, out data) ? data : null;
	}

	/// <summary>Asks the server for the event's state and rewards.</summary>
	public void RequestEventReward()
	{
		Utils.CustomGameServerMessage("{\"messageType\":\"firstpay\",\"op_type\":\"state\"}", GameManager.Instance.CGSID, OnEventState);
	}

	/// <summary>Asks the server for the event's state; ON_GET_STATE_DATA follows its answer.</summary>
	public void RequestEventState()
	{
		Utils.CustomGameServerMessage("{\"messageType\":\"firstpay\",\"op_type\":\"state\"}", GameManager.Instance.CGSID, delegate(CustomGameServerMessageMessage cgsmm)
		{
			OnEventState(cgsmm);
			if (cgsmm.succeeded)
			{
				_handlers.Raise(FIRSTPAY_EVENTTYPE.ON_GET_STATE_DATA);
			}
		});
	}

	private void OnEventState(CustomGameServerMessageMessage cgsmm)
	{
		if (!cgsmm.succeeded)
		{
			return;
		}
		Hashtable state = (Hashtable)Zenmetor.Utils.EW3Json.jsonDecode(cgsmm.response.payload);
		CurrentEvent._eventId = (string)state["event_id"];
		CurrentEvent.IsActive = (bool)state["active"];
		CurrentEvent._eventTimer._endTime = DateTime.UtcNow.AddSeconds(Convert.ToDouble(state["time_left"]));
		_rewards.Clear();
		foreach (DictionaryEntry entry in (Hashtable)state["rewards"])
		{
			RewardData data = new RewardData { _iapId = (string)entry.Key };
			foreach (Hashtable item in (ArrayList)entry.Value)
			{
				data._rewardItemList.Add(new RewardItem { _itemId = (string)item["prop_id"], _itemCount = Convert.ToInt32(item["count"]) });
			}
			_rewards[data._iapId] = data;
		}
		_handlers.Raise(FIRSTPAY_EVENTTYPE.ON_GET_REWARD_DATA);
		if (!CurrentEvent.IsActive)
		{
			_handlers.Raise(FIRSTPAY_EVENTTYPE.ON_EVENTEND);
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
		if (CurrentEvent.IsActive && _handlers.TimeIsOut(CurrentEvent._eventTimer.Left, FIRSTPAY_EVENTTYPE.ON_EVENT_TIMELEFT_UPDATED))
		{
			CurrentEvent.IsActive = false;
			_handlers.Raise(FIRSTPAY_EVENTTYPE.ON_EVENTEND);
		}
	}
}
