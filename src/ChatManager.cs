using UnityEngine;
using zenmetor.Telbeto;

namespace Zenmetor.Gameplay
{
	/// <summary>
	/// Holds the chat channels and the peer the player is talking to; the whisper channel is joined
	/// while this lives.
	/// </summary>
	public class ChatManager : MonoBehaviour
	{
		public static ChatManager Instance { get; private set; }

		public PlayerInfo CurrentPeerInfo { get; set; }

		public WhisperChat Whisper { get; private set; }

		void Awake()
		{
			Instance = this;
			Whisper = new WhisperChat("whisper", IChatChannel.ENUM_CHAT_CHANNEL.WHISPER);
			Whisper.Join();
		}

		void Update()
		{
			Whisper.Update();
		}

		void OnDestroy()
		{
			Whisper.Leave();
		}

		/// <summary>Talks to the player with this id from now on.</summary>
		public void SetCurrentPeer(string playerId)
		{
			CurrentPeerInfo = new PlayerInfo(playerId, string.Empty);
		}

		/// <summary>Sends the text to the current peer.</summary>
		public void SendWhisper(string text)
		{
			Whisper.SendMessage(text);
		}
	}
}
