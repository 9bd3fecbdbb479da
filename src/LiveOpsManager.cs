using UnityEngine;
using System.Collections;
using zenmetor.Telbeto;

/// <summary>
/// The operators' switches for the guild and the leaderboard servers, asked of the server once
/// signed in; both count as up until the server says otherwise.
/// </summary>
public class LiveOpsManager : MonoBehaviour
{
	public static LiveOpsManager instance { get; private set; }

	public bool IsGuildServerEnable { get; private set; }
	public bool IsLeaderboardEnable { get; private set; }

	private bool _requested;

	void Awake()
	{
		instance = this;
		IsGuildServerEnable = true;
		IsLeaderboardEnable = true;
	}

	void Update()
	{
		if (!_requested && Gluon.Instance.IsAuthenticated())
		{
			_requested = true;
			Utils.CustomGameServerMessage("{\"messageType\":\"liveops\",\"op_type\":\"server_state\"}", GameManager.Instance.CGSID, OnServerState);
		}
	}

	private void OnServerState(CustomGameServerMessageMessage cgsmm)
	{
		if (!cgsmm.succeeded)
		{
			return;
		}
		Hashtable state = (Hashtable)Zenmetor.Utils.EW3Json.jsonDecode(cgsmm.response.payload);
		IsGuildServerEnable = (bool)state["guild_server_enable"];
		IsLeaderboardEnable = (bool)state["leaderboard_enable"];
	}
}
