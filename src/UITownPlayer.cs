using UnityEngine;

/// <summary>The screen ("TownPlayer") that shows another player: whom, and which of the player's classes first.</summary>
public class UITownPlayer : MonoBehaviour
{
	public static EWPlayerInfo _activePlayerInfo;
	public static int _openShowPlayerClass;
}
