using UnityEngine;
using System;
using System.Collections.Generic;

/// <summary>
/// The PvP side of the game: its data (Resources/PvPData), the Photon server the player picked and
/// whether the player has been through the PvP tutorial (both kept on this device), the player's PvP
/// rank, and the match and game being played: its tournament and each player's kills.
/// </summary>
public class MultiplayerDataManager : MonoBehaviour
{
	private const string PHOTON_SERVER_KEY = "PhotonServerSelectIndex";
	private const string PVP_TUTORIAL_KEY = "PvpTutorialFinished";

	public static MultiplayerDataManager Instance { get; private set; }

	private PvPData _pvpData;

	/// <summary>
	/// The player's PvP rank as the server last reported it (op pvp/get_pvp_data): the grade
	/// (GroupLv, 0 the top one), the stars the grade has (GroupSize) and those won in it (GroupValue,
	/// from 0), the matchmaking rating (MMR) and the points (LP) in the running tournament.
	/// </summary>
	public int GroupLv { get; set; }
	public int GroupSize { get; set; }
	public int GroupValue { get; set; }
	public int MMR { get; set; }
	public int PvpLp { get; set; }

	/// <summary>
	/// The matchmaking rules from the server, tried one a search in order (each the widest MMR gap
	/// to an opponent), and how many searches one match may try.
	/// </summary>
	public List<string> PvPMatchRulerList = new List<string>();
	public int MatchRetryCount { get; set; }

	/// <summary>When the player asked for a match (Time.realtimeSinceStartup).</summary>
	public float FindMatchStartTime { get; set; }

	/// <summary>The tournament the player's match is played in, kept from the match request to the summary.</summary>
	public TournamentData CurPvpTournament { get; private set; }

	/// <summary>The kills of each player of the game being played, by player index.</summary>
	public List<PlayerPvPStatisticsData> PvPStatisticsList = new List<PlayerPvPStatisticsData>();

	/// <summary>Told the player index and its kills whenever a player's kills change.</summary>
	public Action<int, int> _onPlayerKillsChange;

	void Awake()
	{
		Instance = this;
	}

	public PvPData PvPData
	{
		get
		{
			if (_pvpData == null)
			{
				_pvpData = Resources.Load<PvPData>("PvPData");
			}
			return _pvpData;
		}
	}

	/// <summary>The colour that marks each player of a game, by player index.</summary>
	public Color[] PlayerIndicatorColors
	{
		get
		{
			Color[] colors = new Color[PvPData._playerColorTypeList.Length];
			for (int i = 0; i < colors.Length; i++)
			{
				colors[i] = PvPData._playerColors[(int)PvPData._playerColorTypeList[i]];
			}
			return colors;
		}
	}

	/// <summary>Takes the running PvP tournament as the one the player's match is played in.</summary>
	public void InitPvpTournament()
	{
		CurPvpTournament = TournamentManager.Instance.GetCurrentTournament(TournamentTypes.PvP);
	}

	public void ClearPvpTournament()
	{
		CurPvpTournament = null;
	}

	/// <summary>A new game's statistics: the players', none with kills yet.</summary>
	public void InitPvPStatistics(int playerCount)
	{
		PvPStatisticsList.Clear();
		for (int i = 0; i < playerCount; i++)
		{
			PvPStatisticsList.Add(new PlayerPvPStatisticsData());
		}
	}

	public void SetPlayerKills(int playerIndex, int kills)
	{
		PvPStatisticsList[playerIndex].Kills = kills;
		if (_onPlayerKillsChange != null)
		{
			_onPlayerKillsChange(playerIndex, kills);
		}
	}

	/// <summary>The Photon server the player picked (a PHOTON_SERVER_LIST value), -1 before the first pick.</summary>
	public int PhotonServerSelectIndex
	{
		get { return PlayerPrefs.GetInt(PHOTON_SERVER_KEY, -1); }
		set
		{
			PlayerPrefs.SetInt(PHOTON_SERVER_KEY, value);
			PlayerPrefs.Save();
		}
	}

	/// <summary>Whether the player has been through the PvP tutorial.</summary>
	public bool IsTowerTutorialFinished()
	{
		return PlayerPrefs.GetInt(PVP_TUTORIAL_KEY, 0) == 1;
	}

	public void SetTowerTutorialFinished()
	{
		PlayerPrefs.SetInt(PVP_TUTORIAL_KEY, 1);
		PlayerPrefs.Save();
	}
}
