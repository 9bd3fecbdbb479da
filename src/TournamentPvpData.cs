using System.Collections.Generic;

/// <summary>The terms of a PvP tournament.</summary>
public class TournamentPvpData
{
	/// <summary>The gear score (GS) a player needs to join its games.</summary>
	public int _minGsLimit;
	/// <summary>The PvP energy one game costs.</summary>
	public int _energyCost;
	/// <summary>The kills that win a game.</summary>
	public int _killCount;
	/// <summary>The rewards of the points (LP) steps, in the server's order.</summary>
	public List<TournamentPvpStepReward> _setpRewardList = new List<TournamentPvpStepReward>();
}
