using System.Collections.Generic;

/// <summary>A step of a PvP tournament: the points (LP) that reach it and the rewards it gives.</summary>
public class TournamentPvpStepReward
{
	public int _lp;
	public List<TournamentReward> _rewards = new List<TournamentReward>();
}
