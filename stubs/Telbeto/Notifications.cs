// Stand-in for the game server SDK (zenmetor.Telbeto): what the server pushes to the signed-in
// player; Gluon.Think hands each to TelbetoClient's subscribers of its type.
using System;

namespace zenmetor.Telbeto
{
	public class MailMessageNotification
	{
		public MailMessage message;
	}

	public class ReceivePrivateMessageNotification
	{
		public PlayerInfo fromPlayerInfo;
		public string message;
		public DateTime timestamp;
	}

	/// <summary>A message the custom game server sends on its own; payload is JSON text.</summary>
	public class CustomGameServerNotification
	{
		public string payload;
	}
}
