// Stand-in for the game server SDK (zenmetor.Telbeto): a mail as the server hands it to the client,
// and the group invite the game builds from a friend-invite mail.
using System;
using System.Collections.Generic;

namespace zenmetor.Telbeto
{
	public class MailMessage
	{
		public string id;
		public PlayerInfo fromPlayerInfo;
		public PlayerInfo toPlayerInfo;
		public string subject;
		public string body;
		public bool isRead;
		public DateTime createDate;
		public List<string> tags;

		/// <summary>For subclasses that fill the fields themselves.</summary>
		protected MailMessage()
		{
			tags = new List<string>();
		}

		public MailMessage(string id, PlayerInfo fromPlayerInfo, PlayerInfo toPlayerInfo, string subject, string body, bool isRead, DateTime createDate, List<string> tags)
		{
			this.id = id;
			this.fromPlayerInfo = fromPlayerInfo;
			this.toPlayerInfo = toPlayerInfo;
			this.subject = subject;
			this.body = body;
			this.isRead = isRead;
			this.createDate = createDate;
			this.tags = tags ?? new List<string>();
		}
	}

	public class ReceivedGroupInvite
	{
		public string id;
		public PlayerInfo fromPlayerInfo;
		public string groupName;
		public string groupType;
		public DateTime createDate;

		public ReceivedGroupInvite(string id, PlayerInfo fromPlayerInfo, string groupName, string groupType, DateTime createDate)
		{
			this.id = id;
			this.fromPlayerInfo = fromPlayerInfo;
			this.groupName = groupName;
			this.groupType = groupType;
			this.createDate = createDate;
		}
	}

	public enum DeleteMailStatus
	{
		OK,
		INVALID_MAIL_ID,
		FAILURE,
	}
}
