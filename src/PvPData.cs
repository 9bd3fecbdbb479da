using UnityEngine;

/// <summary>The PvP data: the levels PvP games are played on.</summary>
public class PvPData : ScriptableObject
{
	public string[] _levelNames;
}
