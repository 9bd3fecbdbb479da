/// <summary>A player of the PvP match: who the player is and the hero the player brings.</summary>
public class MatchPlayerProfile
{
	public EWPlayerInfo _playerInfo;

	public MatchPlayerProfile(EWPlayerInfo playerInfo)
	{
		_playerInfo = playerInfo;
	}
}
