using UnityEngine;
using System.Collections.Generic;
using zenmetor.Telbeto;
using Zenmetor.Gameplay;

/// <summary>
/// The town's chat bar ("UITownChat"): the channel it talks on, the messages with the peer of its
/// private channel, oldest first, and the line the player types to send.
/// </summary>
public class UIChatHandler : MonoBehaviour
{
	public UILabel _channelLabel;
	public UILabel _messagesLabel;
	public UILabel _input;

	private PlayerInfo _shownPeer;

	/// <summary>Talks privately to the player from now on: the whisper peer is the player.</summary>
	public void SelectPrivateChannel(PlayerInfo playerInfo)
	{
		ChatManager.Instance.CurrentPeerInfo = playerInfo;
	}

	// Shows the current peer and its messages again when the peer changes, the bar opens or a message comes.
	void Update()
	{
		PlayerInfo peer = ChatManager.Instance.CurrentPeerInfo;
		WhisperChat whisper = ChatManager.Instance.Whisper;
		if (peer == null || (peer == _shownPeer && !whisper.HasNewMessage(peer)))
		{
			return;
		}
		_shownPeer = peer;
		_channelLabel.text = peer.nickName;
		whisper.SortMessagesByStamptime();
		List<string> lines = new List<string>();
		foreach (ChatMessage message in whisper.GetMessages() ?? new List<ChatMessage>())
		{
			lines.Add(message.fromPlayerInfo.nickName + ": " + message.message);
		}
		_messagesLabel.text = string.Join("\n", lines.ToArray());
		if (whisper.HasNewMessage(peer))
		{
			whisper.SetNewMessageFlag(false);
		}
	}

	// The line typed so far, as typing sets it.
	void OnInput(string text)
	{
		_input.text = text;
	}

	void OnClickSend()
	{
		if (ChatManager.Instance.CurrentPeerInfo == null || string.IsNullOrEmpty(_input.text))
		{
			return;
		}
		ChatManager.Instance.Whisper.SendMessage(_input.text);
		_input.text = string.Empty;
	}
}
