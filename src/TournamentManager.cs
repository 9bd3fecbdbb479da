using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// The tournaments the player takes part in, as the server last reported them: for each, its type,
/// the actions that score victory points (VP) in it and when it ends.
/// </summary>
public class TournamentManager : MonoBehaviour
{
	private static TournamentManager _instance;

	private readonly List<TournamentData> _tournaments = new List<TournamentData>();

	/// <summary>The victory points the level just finished earned in the running tournament, for its summary.</summary>
	public int FinishLevelVp;

	/// <summary>The manager, made on first use; it lives for the whole game.</summary>
	public static TournamentManager Instance
	{
		get
		{
			if (!_instance)
			{
				GameObject go = new GameObject("TournamentManager");
				DontDestroyOnLoad(go);
				_instance = go.AddComponent<TournamentManager>();
			}
			return _instance;
		}
	}

	/// <summary>
	/// Takes the server's list in place of the one known: [{"id", "type" (0 normal, 1 PvP),
	/// "actions": ["FUSION", ...], "end_time": Unix seconds, the banners "pl" and "gl", and for PvP "min_gs_limit",
	/// "energy_cost", "kill_count" and "step_rewards"}]. Unknown
	/// actions are left out.
	/// </summary>
	public void SetTournaments(ArrayList reported)
	{
		_tournaments.Clear();
		foreach (Hashtable entry in reported)
		{
			TournamentData tournament = new TournamentData();
			tournament._id = (string)entry["id"];
			tournament._type = (TournamentTypes)Convert.ToInt32(entry["type"]);
			tournament._endTime = TimeUtils.ConvertFromUnixTimestamp(Convert.ToDouble(entry["end_time"]));
			tournament._playerBanner = entry["pl"] as string;
			tournament._guildBanner = entry["gl"] as string;
			if (tournament._type == TournamentTypes.PvP)
			{
				tournament._pvpData = new TournamentPvpData();
				tournament._pvpData._minGsLimit = Convert.ToInt32(entry["min_gs_limit"]);
				// A game's energy cost, the kills that win it, and the points (LP) steps:
				// [{"lp", "rewards": [{"item_id", "count", "class"}]}].
				tournament._pvpData._energyCost = Convert.ToInt32(entry["energy_cost"]);
				tournament._pvpData._killCount = Convert.ToInt32(entry["kill_count"]);
				foreach (Hashtable step in (entry["step_rewards"] as ArrayList) ?? new ArrayList())
				{
					TournamentPvpStepReward stepReward = new TournamentPvpStepReward();
					stepReward._lp = Convert.ToInt32(step["lp"]);
					foreach (Hashtable reward in (ArrayList)step["rewards"])
					{
						stepReward._rewards.Add(new TournamentReward { _itemId = (string)reward["item_id"], _itemCount = Convert.ToString(reward["count"]), _itemClass = (string)reward["class"] });
					}
					tournament._pvpData._setpRewardList.Add(stepReward);
				}
			}
			ArrayList actions = entry["actions"] as ArrayList;
			foreach (object action in actions ?? new ArrayList())
			{
				if (Enum.IsDefined(typeof(ActionTypes), action.ToString()))
				{
					tournament._actions.Add((ActionTypes)Enum.Parse(typeof(ActionTypes), action.ToString()));
				}
			}
			_tournaments.Add(tournament);
		}
		// The town's PvP lock follows the new list.
		UITownHome._refreshPvPLockIcon = true;
	}

	/// <summary>
	/// Asks the server for the tournaments running now (op tournament/info); the reply's
	/// "tournaments" and "vp" go through GameManager.HandleTournamentVp.
	/// </summary>
	public void RequestTournaments()
	{
		Hashtable item = new Hashtable();
		item["messageType"] = "tournament";
		item["op_type"] = "info";
		Utils.CustomGameServerMessage(Zenmetor.Utils.EW3Json.jsonEncode(item), GameManager.Instance.CGSID, delegate(zenmetor.Telbeto.CustomGameServerMessageMessage msg)
		{
			if (msg.response.status == zenmetor.Telbeto.CustomGameServerResponse.Status.SUCCESS)
			{
				GameManager.Instance.HandleTournamentVp((Hashtable)Zenmetor.Utils.EW3Json.jsonDecode(msg.response.payload), false);
			}
		});
	}

	/// <summary>The running tournament of the type, or null when there is none.</summary>
	public TournamentData GetCurrentTournament(TournamentTypes type)
	{
		DateTime now = GluonManager.Instance.serverTime;
		return _tournaments.Find(t => t._type == type && t._endTime > now);
	}

	/// <summary>Whether a tournament of the type is open now, that is, one of the type is running.</summary>
	public static bool IsTournamentOpen(TournamentTypes type)
	{
		return Instance.GetCurrentTournament(type) != null;
	}

	/// <summary>The running tournament of the type, else the last one of the type that ended, or null.</summary>
	private TournamentData GetCurOrLastTournament(TournamentTypes type)
	{
		TournamentData current = GetCurrentTournament(type);
		if (current != null)
		{
			return current;
		}
		TournamentData last = null;
		foreach (TournamentData t in _tournaments)
		{
			if (t._type == type && (last == null || t._endTime > last._endTime))
			{
				last = t;
			}
		}
		return last;
	}

	/// <summary>The id of the running or last tournament of the type; empty when there was none.</summary>
	public string GetCurOrLastTournamentIds(TournamentTypes type)
	{
		TournamentData t = GetCurOrLastTournament(type);
		return t == null ? string.Empty : t._id;
	}

	/// <summary>The player leaderboard banner of the running or last tournament of the type; empty when none.</summary>
	public string GetCurOrLastTournamentPL(TournamentTypes type)
	{
		TournamentData t = GetCurOrLastTournament(type);
		return t == null ? string.Empty : t._playerBanner ?? string.Empty;
	}

	/// <summary>The guild leaderboard banner of the running or last tournament of the type; empty when none.</summary>
	public string GetCurOrLastTournamentGL(TournamentTypes type)
	{
		TournamentData t = GetCurOrLastTournament(type);
		return t == null ? string.Empty : t._guildBanner ?? string.Empty;
	}

	/// <summary>Whether a tournament of the type that scores the action is still running.</summary>
	public bool IsInTournament(TournamentTypes type, ActionTypes action)
	{
		DateTime now = GluonManager.Instance.serverTime;
		return _tournaments.Exists(t => t._type == type && t._actions.Contains(action) && t._endTime > now);
	}
}
