using System;
using System.Collections.Generic;

/// <summary>A tournament the player takes part in: its type, the actions that score VP in it, when it ends.</summary>
public class TournamentData
{
	public string _id;
	public TournamentTypes _type;
	public List<ActionTypes> _actions = new List<ActionTypes>();
	public DateTime _endTime;
	/// <summary>The web texture names of its player and guild leaderboard banners ("pl", "gl"; null when none).</summary>
	public string _playerBanner;
	public string _guildBanner;
	/// <summary>The player leaderboard banner, by the name the PvP lobby reads it.</summary>
	public string _player_lb
	{
		get { return _playerBanner; }
	}
	/// <summary>A PvP tournament's terms; null for other tournaments.</summary>
	public TournamentPvpData _pvpData;
}
