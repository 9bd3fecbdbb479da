using System;
using System.Collections.Generic;

/// <summary>A tournament the player takes part in: its type, the actions that score VP in it, when it ends.</summary>
public class TournamentData
{
	public string _id;
	public TournamentTypes _type;
	public List<ActionTypes> _actions = new List<ActionTypes>();
	public DateTime _endTime;
	/// <summary>A PvP tournament's terms; null for other tournaments.</summary>
	public TournamentPvpData _pvpData;
}
