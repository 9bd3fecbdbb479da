using UnityEngine;
using System;
using System.Collections;
using zenmetor.Telbeto;

/// <summary>
/// The daily login bonus that the town offers when the starter daily bonus is off or over: whether
/// today's bonus is ready to claim. It asks the server's login bonus state as
/// StarterDailyBonusManager does, once and then again on each new server day.
/// </summary>
public class DailyBonusManager : MonoBehaviour
{
	private const string STATE_REQUEST = "{\"messageType\":\"starter\", \"op_type\": \"received_info\"}";

	public static DailyBonusManager instance { get; private set; }

	public bool isBonusReady { get; private set; }

	// Set by the first answer; a failed request leaves the state unknown, to be asked again.
	private bool _isInit;
	private bool _isRequesting;
	// Whether the answer opens the bonus screen.
	private bool _autoOpenUI;
	// The server's time in the last answer, and the real time it came at.
	private DateTime _lastSyncServerTime;
	private float _syncRealTime;

	void Awake()
	{
		instance = this;
	}

	private DateTime ServerTime
	{
		get { return _lastSyncServerTime + TimeSpan.FromSeconds(Time.realtimeSinceStartup - _syncRealTime); }
	}

	/// <summary>Whether the state is still unknown, or a new server day has begun since it was asked.</summary>
	private bool IsNeedUpdate()
	{
		return !_isInit || ServerTime.Date != _lastSyncServerTime.Date;
	}

	/// <summary>Asks the state if it may have changed; the answer opens the bonus screen if asked to.</summary>
	public void CheckBonusState(bool isAutoOpenUI)
	{
		if (_isRequesting || !IsNeedUpdate())
		{
			return;
		}
		_isRequesting = true;
		_autoOpenUI = isAutoOpenUI;
		RequestState();
	}

	/// <summary>As CheckBonusState, showing the waiting box until the answer.</summary>
	public void CheckBonusStateWithBlock(bool isAutoOpenUI)
	{
		if (_isRequesting || !IsNeedUpdate())
		{
			return;
		}
		_isRequesting = true;
		_autoOpenUI = isAutoOpenUI;
		ConnectManager.Instance.RegisterHandler(RequestStateWithBlock, true);
	}

	/// <summary>Asks the state whether or not it may have changed, showing the waiting box until the answer.</summary>
	public void ForceCheckBonusStateWithBlock(bool isAutoOpenUI)
	{
		if (_isRequesting)
		{
			return;
		}
		_isRequesting = true;
		_autoOpenUI = isAutoOpenUI;
		ConnectManager.Instance.RegisterHandler(RequestStateWithBlock, true);
	}

	private void RequestState()
	{
		Utils.CustomGameServerMessage(STATE_REQUEST, GameManager.Instance.CGSID, OnState);
	}

	private void RequestStateWithBlock()
	{
		Utils.CustomGameServerMessage(STATE_REQUEST, GameManager.Instance.CGSID, OnStateWithBlock);
	}

	private void OnState(CustomGameServerMessageMessage cgsmm)
	{
		if (cgsmm.succeeded)
		{
			TakeState(cgsmm);
		}
		_isRequesting = false;
		_autoOpenUI = false;
	}

	// A reply with no payload is sent again through ConnectManager; a server error is shown.
	private void OnStateWithBlock(CustomGameServerMessageMessage cgsmm)
	{
		if (cgsmm.succeeded)
		{
			ConnectManager.Instance.SendACK(RequestStateWithBlock, true, string.Empty, string.Empty, string.Empty);
			TakeState(cgsmm);
		}
		else
		{
			string errorCode = cgsmm.response.payload == null ? null : Utils.GetCGSErrorCode(cgsmm.response.payload);
			if (string.IsNullOrEmpty(errorCode))
			{
				ConnectManager.Instance.SendACK(RequestStateWithBlock, false, "99999", cgsmm.response.errorType.ToString(), cgsmm.response.description);
				return;
			}
			ConnectManager.Instance.SendACK(RequestStateWithBlock, true, errorCode, cgsmm.response.errorType.ToString(), cgsmm.response.description);
			UIMessageBoxManager.Instance.ShowCGSErrorMessageBox(errorCode, null);
		}
		_isRequesting = false;
		_autoOpenUI = false;
	}

	// "state" above 0: today's bonus is ready; "time": the server's Unix time. The town's tip shows
	// the state, and the bonus screen opens if the request asked for it.
	private void TakeState(CustomGameServerMessageMessage cgsmm)
	{
		Hashtable state = (Hashtable)Zenmetor.Utils.EW3Json.jsonDecode(cgsmm.response.payload);
		isBonusReady = Convert.ToDouble(state["state"]) > 0;
		_lastSyncServerTime = TimeUtils.ConvertFromUnixTimestamp(Convert.ToDouble(state["time"]));
		_syncRealTime = Time.realtimeSinceStartup;
		_isInit = true;

		GameObject townHome = UIManager.Instance.GetUI("TownHome");
		UITownHome town = townHome == null ? null : townHome.GetComponent<UITownHome>();
		if (town != null)
		{
			town.RefreshDailyBonusTipUI();
			if (_autoOpenUI)
			{
				town.OpenDailyBonusPanel();
			}
		}
	}
}
