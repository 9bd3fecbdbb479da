/*
 * Shows the friends screen from FriendManager's state. Enabling it asks the server for the friend
 * list and invite code info, and Update polls the manager's two change flags, rebuilding the
 * friend grid or the invite panel when one is set. The chosen cell is held here for its highlight
 * and in FriendManager.SelectedFriend for the rest of the game.
 */
using UnityEngine;

/// <summary>
/// The friends screen: the friend list from the server, one UIFriendCell a friend, a friend request
/// by nickname, and the invite code with its rewards, reached ones marked.
/// </summary>
public class UIFriendsHandler : MonoBehaviour
{
	public UIGrid _grid;
	public UIFriendCell _friendCellPrefab;
	public UILabel _inviteCode;
	public UILabel _inviteTimes;
	public UIGrid _rewardGrid;
	public UIInviteCodeRewardItem _rewardItemPrefab;

	private UIFriendCell _selected;

	private static FriendManager Friends
	{
		get { return GluonManager.Instance.Friends; }
	}

	void OnEnable()
	{
		Friends.SendGetFriendListRequest();
		Friends.SendGetInviteCodeInfo();
	}

	void Update()
	{
		if (Friends.Changed)
		{
			// Clearing the flag first means each change rebuilds the grid once, not every frame.
			Friends.Changed = false;
			ShowFriends();
		}
		if (Friends.UINeedUpdateInviteCodeInfo)
		{
			Friends.UINeedUpdateInviteCodeInfo = false;
			ShowInviteCode();
		}
	}

	private void ShowFriends()
	{
		// The old cells are destroyed below, so the selection that pointed at one is dropped too.
		_selected = null;
		foreach (Transform child in _grid.transform)
		{
			NGUITools.Destroy(child.gameObject);
		}
		foreach (FriendMessage friend in Friends._friendList)
		{
			UIFriendCell cell = NGUITools.AddChild(_grid.gameObject, _friendCellPrefab.gameObject).GetComponent<UIFriendCell>();
			cell.name = friend.Nickname;
			cell.Friend = friend;
			cell.friendsUI = this;
		}
		_grid.Reposition();
	}

	private void ShowInviteCode()
	{
		InviteCodeInfo info = Friends._inviteCodeInfo;
		_inviteCode.text = info.HasCode ? info.Code : string.Empty;
		// Shows used over total, total being used plus remaining: 2 used and 3 left read "2/5".
		_inviteTimes.text = info.UseTimes + "/" + (info.UseTimes + info.RemainTimes);
		foreach (Transform child in _rewardGrid.transform)
		{
			NGUITools.Destroy(child.gameObject);
		}
		// The list runs from the most invites down; the lowest tier not yet reached is the current one.
		InviteCodeRewardInfo current = null;
		// Example: UseTimes 3 with Times [10, 5, 3] marks 10 and 5 NONE and 3 COMPLETED; current
		// ends on the last NONE seen, the 5 tier.
		for (int i = 0; i < Friends._inviteCodeRewardList.Count; i++)
		{
			InviteCodeRewardInfo reward = Friends._inviteCodeRewardList[i];
			reward.Index = i + 1;
			reward.State = reward.Times <= info.UseTimes ? InviteCodeRewardInfo.STATE.COMPLETED : InviteCodeRewardInfo.STATE.NONE;
			if (reward.State == InviteCodeRewardInfo.STATE.NONE)
			{
				current = reward;
			}
		}
		if (current != null)
		{
			current.State = InviteCodeRewardInfo.STATE.CURRENT;
		}
		foreach (InviteCodeRewardInfo reward in Friends._inviteCodeRewardList)
		{
			NGUITools.AddChild(_rewardGrid.gameObject, _rewardItemPrefab.gameObject).GetComponent<UIInviteCodeRewardItem>().SetData(reward);
		}
		_rewardGrid.Reposition();
	}

	public void SelectFriend(Transform cell)
	{
		// Deselecting first unhighlights the previous cell, so only one cell is ever highlighted.
		DeselectFriend();
		_selected = cell.GetComponent<UIFriendCell>();
		_selected.HighLight(true);
		Friends.SelectedFriend = _selected.Friend;
	}

	public void DeselectFriend()
	{
		if (_selected != null)
		{
			_selected.HighLight(false);
		}
		_selected = null;
		Friends.SelectedFriend = null;
	}

	/// <summary>Sends a friend request to the player with this nickname.</summary>
	public void AddFriend(string nickname)
	{
		Friends.SendFriendRequest(nickname);
	}

	public void EnterInviteCode(string code)
	{
		Friends.SendUseInviteCode(code);
	}

	void OnClickBack()
	{
		UIManager.Instance.CloseUI("SocialFriend");
		UIManager.Instance.OpenUI("TownHome");
	}
}
