using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using zenmetor.Telbeto;

/// <summary>
/// The game's Photon side: the connection and PvP matchmaking. A search makes a room and asks the
/// server to match the player (op pvp/match, with the search's rule); the matched players' peers then
/// join the room, and a full room starts the game on the PvP level. A search whose room has not filled
/// within PvPData._matchWaitSeconds leaves it; while the match has searches left (MatchRetryCount, a
/// rule each) the screens hear that matchmaking is ready again (OnMatchMakingPrepareComplete) and
/// start the next, and after the last they hear OnMatchNotFoundTimeOut.
/// </summary>
public class PhotonManager : MonoBehaviour
{
	private const string GAME_VERSION = "1.0";

	public static PhotonManager Instance { get; private set; }

	/// <summary>Told when connecting to Photon has failed: the screens that need it close.</summary>
	public Action _onCancelConnectPhoton;

	/// <summary>Told when matchmaking is ready for the match's next search.</summary>
	public Action OnMatchMakingPrepareComplete;

	/// <summary>Told when the match's searches are over and its room is not full.</summary>
	public Action OnMatchNotFoundTimeOut;

	// The match's searches before the current one, whether one is on (its room made), whether its
	// time is watched, and whether the last search's room was left for the next.
	private int _search;
	private bool _searching;
	private bool _checkTimeOut;
	private bool _prepareNext;

	void Awake()
	{
		Instance = this;
	}

	public void ConnectToPhoton()
	{
		if (!PhotonNetwork.ConnectUsingSettings(GAME_VERSION) && _onCancelConnectPhoton != null)
		{
			_onCancelConnectPhoton();
		}
	}

	/// <summary>Connected, and in no room or search.</summary>
	public bool IsReadyForMatch()
	{
		return PhotonNetwork.connected && PhotonNetwork.room == null && !_searching;
	}

	public bool IsDisconnected()
	{
		return !PhotonNetwork.connected;
	}

	public void Disconnect()
	{
		EndMatch();
		PhotonNetwork.Disconnect();
	}

	/// <summary>Leaves the match's room: the match is over.</summary>
	public void LeaveRoom()
	{
		EndMatch();
		PhotonNetwork.LeaveRoom();
	}

	/// <summary>Starts the match's next search: its room, and the server's match with its rule.</summary>
	public void StartMatchMaking()
	{
		if (!PhotonNetwork.CreateRoom("pvp_" + Gluon.Instance.playerInfo.playerId + "_" + _search, 2))
		{
			return;
		}
		_searching = true;
		_checkTimeOut = true;
		List<string> rules = MultiplayerDataManager.Instance.PvPMatchRulerList;
		Hashtable item = new Hashtable();
		item["messageType"] = "pvp";
		item["op_type"] = "match";
		item["rule"] = rules[Mathf.Min(_search, rules.Count - 1)];
		Utils.CustomGameServerMessage(Zenmetor.Utils.EW3Json.jsonEncode(item), GameManager.Instance.CGSID, OnMatch);
	}

	/// <summary>The search's time is no longer watched (the screen that waited for it has closed).</summary>
	public void StopCheckMatchNotFoundTimeOut()
	{
		_checkTimeOut = false;
	}

	// The room keeps slots for the matched players and takes as many as the game has. A refusal is
	// shown, and the search waits alone until its time is up.
	private void OnMatch(CustomGameServerMessageMessage msg)
	{
		if (!_searching || PhotonNetwork.room == null)
		{
			return;
		}
		if (msg.response.status != CustomGameServerResponse.Status.SUCCESS)
		{
			UIMessageBoxManager.Instance.ShowCGSErrorMessageBox(Utils.GetCGSErrorCode(msg.response.payload));
			return;
		}
		Hashtable ret = (Hashtable)Zenmetor.Utils.EW3Json.jsonDecode(msg.response.payload);
		EnergyManager.Instance.SetEnergyStorage(ret);
		ArrayList players = (ArrayList)ret["players"];
		MatchPlayerManager.Instance.SetMatchedPlayers(players);
		List<string> ids = new List<string>();
		foreach (Hashtable player in players)
		{
			ids.Add((string)player["id"]);
		}
		PhotonNetwork.room.maxPlayers = Convert.ToInt32(ret["max_players"]);
		PhotonNetwork.room.SetExpectedUsers(ids.ToArray());
	}

	void Update()
	{
		if (_prepareNext && IsReadyForMatch())
		{
			_prepareNext = false;
			if (OnMatchMakingPrepareComplete != null)
			{
				OnMatchMakingPrepareComplete();
			}
		}
		Room room = PhotonNetwork.room;
		if (!_searching || room == null)
		{
			return;
		}
		MatchPlayerManager.Instance.TakeJoinedPlayers();
		if (room.playerCount >= room.maxPlayers && MatchPlayerManager.Instance.GetPlayerCount() >= room.maxPlayers)
		{
			MatchPlayerManager.Instance.FreezePlayerProfiles();
			EndMatch();
			StartCoroutine(LoadGame());
			return;
		}
		if (!_checkTimeOut)
		{
			return;
		}
		// Search n (from 0) is up once n + 1 waits have passed since the player asked for the match.
		float waited = Time.realtimeSinceStartup - MultiplayerDataManager.Instance.FindMatchStartTime;
		if (waited < MultiplayerDataManager.Instance.PvPData._matchWaitSeconds * (_search + 1))
		{
			return;
		}
		int searches = Mathf.Min(MultiplayerDataManager.Instance.MatchRetryCount, MultiplayerDataManager.Instance.PvPMatchRulerList.Count);
		if (_search + 1 < searches)
		{
			_search++;
			_searching = false;
			_prepareNext = true;
			PhotonNetwork.LeaveRoom();
		}
		else
		{
			_checkTimeOut = false;
			if (OnMatchNotFoundTimeOut != null)
			{
				OnMatchNotFoundTimeOut();
			}
		}
	}

	// The level loads for a frame, then the game begins with its HUD.
	private IEnumerator LoadGame()
	{
		LoadingManager.Instance.BeginLoading();
		yield return null;
		LevelManager.Singleton.LoadPvPLevel(MultiplayerDataManager.Instance.PvPData._levelNames[0], MatchPlayerManager.Instance.GetPlayerCount());
		LoadingManager.Instance.EndLoading();
		UIManager.Instance.OpenUI("HUDPvP");
	}

	private void EndMatch()
	{
		_search = 0;
		_searching = false;
		_checkTimeOut = false;
		_prepareNext = false;
	}
}
