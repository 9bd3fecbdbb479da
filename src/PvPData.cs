using UnityEngine;

/// <summary>The PvP data: the levels PvP games are played on.</summary>
public class PvPData : ScriptableObject
{
	public string[] _levelNames;
	/// <summary>The colour that marks each player of a game, by player index.</summary>
	public PlayerColorTypes[] _playerColorTypeList;
	/// <summary>Each colour as drawn, by PlayerColorTypes.</summary>
	public Color[] _playerColors;
	/// <summary>How long a game lasts.</summary>
	public int _battleSeconds;
	/// <summary>How long one matchmaking search waits for its room to fill.</summary>
	public float _matchWaitSeconds;
}
