/// <summary>One player's statistics in the PvP game being played.</summary>
public class PlayerPvPStatisticsData
{
	public int Kills;
}
