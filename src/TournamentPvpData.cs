/// <summary>The terms of a PvP tournament.</summary>
public class TournamentPvpData
{
	/// <summary>The gear score (GS) a player needs to join its games.</summary>
	public int _minGsLimit;
}
