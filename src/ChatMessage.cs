using System;
using zenmetor.Telbeto;

namespace Zenmetor.Gameplay
{
	/// <summary>One message of a chat: who sent it, its text and when.</summary>
	public class ChatMessage
	{
		public PlayerInfo fromPlayerInfo;
		public string message;
		public DateTime timestamp;
		public string channelName;

		public ChatMessage(ReceivePrivateMessageNotification notification, string channelName)
		{
			fromPlayerInfo = notification.fromPlayerInfo;
			message = notification.message;
			timestamp = notification.timestamp;
			this.channelName = channelName;
		}
	}
}
