using UnityEngine;

/// <summary>A row of the friends who reached a checkpoint of a tower: the place, the name and the farthest wave.</summary>
public class UIFriendWaveLeaderBoardItem : MonoBehaviour
{
	public UILabel _rank;
	public UILabel _name;
	public UILabel _wave;

	/// <summary>Shows the friend at place index (0 the first) of the tower's list.</summary>
	public void SetData(FriendData data, string towerName, int index)
	{
		_rank.text = (index + 1).ToString();
		_name.text = data.nickName;
		_wave.text = string.Format(Localization.instance.Get("IDS_SURVIVAL_FRIEND_WAVE"), data.towerFarsetPositionForSelectedTower);
	}
}
