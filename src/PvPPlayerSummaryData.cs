/// <summary>
/// One player's result of a PvP game, as the server settled it (op pvp/result): "win", "lose" or
/// "draw", the kills, the points (LP) of the result and of the kills, the grade's coefficient they
/// were multiplied by, and the total. _group is the portrait of the player's hero: its class.
/// </summary>
public class PvPPlayerSummaryData
{
	public int _playerIndex;
	public string _result;
	public int _kills;
	public int _BaseLP;
	public int _killsLP;
	public float _coeff;
	public int _TotalLP;
	public int _group;
}
