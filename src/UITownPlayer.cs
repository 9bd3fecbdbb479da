using UnityEngine;

/// <summary>
/// The screen ("TownPlayer") that shows another player: whom, and which of the player's classes first,
/// with that class's level and gear score. It opens over the guild screen, and back closes it.
/// </summary>
public class UITownPlayer : MonoBehaviour
{
	public static EWPlayerInfo _activePlayerInfo;
	public static int _openShowPlayerClass;

	public UILabel _nickname;
	public UILabel _class;
	public UILabel _level;
	public UILabel _gearScore;

	// Follows the player shown, who changes when another member's info is asked for.
	void Update()
	{
		if (_activePlayerInfo == null)
		{
			return;
		}
		_nickname.text = _activePlayerInfo.Nickname;
		_class.text = EW_CONST.ROLE_NAMES[_openShowPlayerClass];
		_level.text = _activePlayerInfo._tablePlayerProfile[_openShowPlayerClass]._currentLevel.ToString();
		_gearScore.text = _activePlayerInfo.GetGearScore(_openShowPlayerClass).ToString();
	}

	void OnClickBack()
	{
		UIManager.Instance.CloseUI("TownPlayer");
	}
}
