using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// The tally of the PvP battle being played: what it has cost so far, the time left and each player's
/// kills (MultiplayerDataManager.PvPStatisticsList). The battle ends when a player reaches the
/// tournament's kill count or the time is up; the server then settles it (op pvp/result), which gives
/// each player's result (PlayerResult, by player index) and the player's rewards, and the summary
/// screen ("UIPvPBattleSummary") opens in place of the HUD ("HUDPvP").
/// </summary>
public class PvPBattleSummary : MonoBehaviour
{
	public static PvPBattleSummary Instance { get; private set; }

	/// <summary>Hard currency spent in this battle.</summary>
	public int HcCost;

	/// <summary>The seconds left.</summary>
	public float TimeSurplus { get; private set; }

	public bool IsFinish { get; private set; }

	public PvpEndReasons EndReason { get; private set; }

	public List<PvPPlayerSummaryData> PlayerResult = new List<PvPPlayerSummaryData>();

	void Awake()
	{
		Instance = this;
		TimeSurplus = MultiplayerDataManager.Instance.PvPData._battleSeconds;
		MultiplayerDataManager.Instance.InitPvPStatistics(MatchPlayerManager.Instance.GetPlayerCount());
	}

	void Update()
	{
		if (IsFinish)
		{
			return;
		}
		TimeSurplus = Mathf.Max(0f, TimeSurplus - Time.deltaTime);
		if (TimeSurplus <= 0f)
		{
			Finish(PvpEndReasons.TimeUp);
		}
	}

	/// <summary>The player with the most kills, or -1 while no one has more than all the others.</summary>
	public int GetPrecedePlayerIndex()
	{
		List<PlayerPvPStatisticsData> statistics = MultiplayerDataManager.Instance.PvPStatisticsList;
		int leader = -1;
		int most = 0;
		for (int i = 0; i < statistics.Count; i++)
		{
			if (statistics[i].Kills > most)
			{
				leader = i;
				most = statistics[i].Kills;
			}
			else if (statistics[i].Kills == most)
			{
				leader = -1;
			}
		}
		return leader;
	}

	/// <summary>A kill by the player (by player index), as the battle or a remote player's message reports it.</summary>
	public void AddKill(int playerIndex)
	{
		if (IsFinish)
		{
			return;
		}
		int kills = MultiplayerDataManager.Instance.PvPStatisticsList[playerIndex].Kills + 1;
		MultiplayerDataManager.Instance.SetPlayerKills(playerIndex, kills);
		if (kills >= MultiplayerDataManager.Instance.CurPvpTournament._pvpData._killCount)
		{
			Finish(PvpEndReasons.KillReached);
		}
	}

	private void Finish(PvpEndReasons reason)
	{
		IsFinish = true;
		EndReason = reason;
		LevelManager.Singleton.LevelFinishFlag = true;
		ConnectManager.Instance.RegisterHandler(SendResult, true);
	}

	// {"players": the ids in game order, "kills": theirs, "class": the player's}.
	private void SendResult()
	{
		ArrayList ids = new ArrayList();
		ArrayList kills = new ArrayList();
		for (int i = 0; i < MatchPlayerManager.Instance.GetPlayerCount(); i++)
		{
			ids.Add(MatchPlayerManager.Instance.GetMatchPlayerProfile(i)._playerInfo._id);
			kills.Add(MultiplayerDataManager.Instance.PvPStatisticsList[i].Kills);
		}
		Hashtable item = new Hashtable();
		item["messageType"] = "pvp";
		item["op_type"] = "result";
		item["players"] = ids;
		item["kills"] = kills;
		item["class"] = PlayerInfoManager.Singleton.AccountProfile._curRole;
		Utils.CustomGameServerMessage(Zenmetor.Utils.EW3Json.jsonEncode(item), GameManager.Instance.CGSID, OnResult);
	}

	private void OnResult(zenmetor.Telbeto.CustomGameServerMessageMessage msg)
	{
		if (msg.response.status != zenmetor.Telbeto.CustomGameServerResponse.Status.SUCCESS)
		{
			string errorCode = Utils.GetCGSErrorCode(msg.response.payload);
			if (string.IsNullOrEmpty(errorCode))
			{
				ConnectManager.Instance.SendACK(SendResult, false, "99999", msg.response.errorType.ToString(), msg.response.description);
			}
			else
			{
				// The server cannot settle this game: the player goes back to the town.
				ConnectManager.Instance.SendACK(SendResult, true, errorCode, msg.response.errorType.ToString(), msg.response.description);
				LevelManager.Singleton.ExitLevel();
				UIMessageBoxManager.Instance.ShowCGSErrorMessageBox(errorCode);
			}
			return;
		}
		ConnectManager.Instance.SendACK(SendResult, true, string.Empty, string.Empty, string.Empty);

		Hashtable ret = (Hashtable)Zenmetor.Utils.EW3Json.jsonDecode(msg.response.payload);
		ArrayList players = (ArrayList)ret["players"];
		PlayerResult.Clear();
		for (int i = 0; i < players.Count; i++)
		{
			Hashtable entry = (Hashtable)players[i];
			PvPPlayerSummaryData data = new PvPPlayerSummaryData();
			data._playerIndex = i;
			data._result = (string)entry["result"];
			data._kills = Convert.ToInt32(entry["kills"]);
			data._BaseLP = Convert.ToInt32(entry["base_lp"]);
			data._killsLP = Convert.ToInt32(entry["kills_lp"]);
			data._coeff = Convert.ToSingle(entry["coeff"]);
			data._TotalLP = Convert.ToInt32(entry["total_lp"]);
			data._group = MatchPlayerManager.Instance.GetMatchPlayerProfile(i)._playerInfo._class;
			PlayerResult.Add(data);
		}

		GameManager.Instance.rewardItemList.Clear();
		foreach (Hashtable reward in (ArrayList)ret["rewards"])
		{
			GameManager.Instance.rewardItemList.Add(new ItemInventory { _itemDataId = (string)reward["prop_id"], _amount = Convert.ToInt32(reward["count"]) });
		}
		GameManager.Instance.ParseCommonReward(ret, true, "pvp");

		// The game's room closes; the summary opens over the level in place of the HUD.
		PhotonManager.Instance.LeaveRoom();
		GameManager.Instance.CurrentStep = GameManager.EW_GAME_STEPS.GAME_BATTLE_END;
		UIManager.Instance.CloseUI("HUDPvP");
		UIManager.Instance.OpenUI("UIPvPBattleSummary");
	}
}
