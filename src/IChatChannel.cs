using System.Collections.Generic;

namespace Zenmetor.Gameplay
{
	/// <summary>
	/// A chat channel: joined and left, it keeps the messages it receives, up to MAX_MESSAGE_COUNT
	/// for each conversation, and a flag for unread ones.
	/// </summary>
	public abstract class IChatChannel
	{
		public enum ENUM_CHAT_CHANNEL
		{
			WHISPER,
			GUILD,
		}

		public int MAX_MESSAGE_COUNT = 100;

		protected string _channelId;
		protected ENUM_CHAT_CHANNEL _type;

		public abstract void Join();
		public abstract void Leave();
		public abstract void Reset();
		public abstract void SendMessage(string message);
		public abstract void SortMessagesByStamptime();
		public abstract ChatMessage GetLatestMessage();
		public abstract List<ChatMessage> GetMessages();
		public abstract void SetNewMessageFlag(bool hasNew);
		public abstract bool HasNewMessage();
		public abstract void Update();
	}
}
