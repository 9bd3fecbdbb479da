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
	/// "actions": ["FUSION", ...], "end_time": Unix seconds, and for PvP "min_gs_limit"}]. Unknown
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
			if (tournament._type == TournamentTypes.PvP)
			{
				tournament._pvpData = new TournamentPvpData();
				tournament._pvpData._minGsLimit = Convert.ToInt32(entry["min_gs_limit"]);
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
	}

	/// <summary>The running tournament of the type, or null when there is none.</summary>
	public TournamentData GetCurrentTournament(TournamentTypes type)
	{
		DateTime now = GluonManager.Instance.serverTime;
		return _tournaments.Find(t => t._type == type && t._endTime > now);
	}

	/// <summary>Whether a tournament of the type that scores the action is still running.</summary>
	public bool IsInTournament(TournamentTypes type, ActionTypes action)
	{
		DateTime now = GluonManager.Instance.serverTime;
		return _tournaments.Exists(t => t._type == type && t._actions.Contains(action) && t._endTime > now);
	}
}
