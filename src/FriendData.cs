/// <summary>A friend's record in the survival mode: who, and the farthest wave cleared in the selected tower.</summary>
public class FriendData
{
	public string playerId;
	public string nickName;
	public int towerFarsetPositionForSelectedTower;
}
