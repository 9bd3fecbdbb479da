using UnityEngine;
using zenmetor.Telbeto;
using Zenmetor.Gameplay;

/// <summary>The town's chat bar ("UITownChat"): the channel it talks on, and the peer of its private channel.</summary>
public class UIChatHandler : MonoBehaviour
{
	public UILabel _channelLabel;

	/// <summary>Talks privately to the player from now on: the whisper peer is the player.</summary>
	public void SelectPrivateChannel(PlayerInfo playerInfo)
	{
		ChatManager.Instance.CurrentPeerInfo = playerInfo;
		_channelLabel.text = playerInfo.nickName;
	}
}
