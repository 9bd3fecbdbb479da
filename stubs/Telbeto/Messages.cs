// Stand-in for the game server SDK (zenmetor.Telbeto): the request/reply pairs that Gluon hands to
// the callbacks, one class per call, each with its request, the server's response and succeeded.
using System.Collections.Generic;

namespace zenmetor.Telbeto
{
	public class GluonResponse
	{
		public GluonResponseStatus status;
		// NO_ERROR is not the enum's default, so it is set here.
		public ErrorType errorType = ErrorType.NO_ERROR;
		public string description;

		public string StatusToString()
		{
			return status == GluonResponseStatus.SUCCESS ? "SUCCESS" : "FAILURE " + errorType + (string.IsNullOrEmpty(description) ? "" : ": " + description);
		}

		public override string ToString()
		{
			return "status: " + status + ", errorType: " + errorType + ", description: " + description;
		}
	}

	public abstract class GluonMessage<TRequest, TResponse> where TResponse : GluonResponse, new()
	{
		public TRequest request;
		public TResponse response = new TResponse();

		public bool succeeded { get { return response != null && response.status == GluonResponseStatus.SUCCESS; } }
	}

	public class SetAttributesMessage : GluonMessage<SetAttributesMessage.Request, GluonResponse>
	{
		public delegate void OnResponse(SetAttributesMessage message);
		public class Request { public string playerId; public List<PlayerAttribute> attributes; }
	}

	public class GetAttributesMessage : GluonMessage<GetAttributesMessage.Request, GetAttributesMessage.Response>
	{
		public class Request { public string playerId; public List<string> names; }
		public class Response : GluonResponse
		{
			public PlayerInfo playerInfo;
			public List<PlayerAttribute> attributes = new List<PlayerAttribute>();
		}
	}

	public class GetAttributeForPlayersMessage : GluonMessage<GetAttributeForPlayersMessage.Request, PlayersAttributesResponse>
	{
		public class Request { public List<string> playerIds; public string name; }
	}

	public class GetAttributesForPlayersMessage : GluonMessage<GetAttributesForPlayersMessage.Request, PlayersAttributesResponse>
	{
		public class Request { public List<string> playerIds; public List<string> names; }
	}

	public class PlayersAttributesResponse : GluonResponse
	{
		public List<PlayerAndAttributes> playerAndAttributesList = new List<PlayerAndAttributes>();
	}

	public class GetPlayersOnlineMessage : GluonMessage<GetPlayersOnlineMessage.Request, GetPlayersOnlineMessage.Response>
	{
		public class Request { public List<string> playerIds; }
		public class Response : GluonResponse { public List<PlayerInfo> players = new List<PlayerInfo>(); }
	}

	public class GetLeaderboardEntriesMessage : GluonMessage<GetLeaderboardEntriesMessage.Request, GetLeaderboardEntriesMessage.Response>
	{
		public class Request { public string leaderboardName; public List<string> ownerIds; public EntityType entityType; }
		public class Response : GluonResponse { public List<RankedLeaderboardEntry> entries = new List<RankedLeaderboardEntry>(); }
	}

	/// <summary>Rows of a rank range; each row's entryValueRank counts from 1 at the range's first rank.</summary>
	public class GetLeaderboardEntriesByRankRangeMessage : GluonMessage<GetLeaderboardEntriesByRankRangeMessage.Request, GetLeaderboardEntriesByRankRangeMessage.Response>
	{
		public class Request { public string leaderboardName; public long firstRank; public long lastRank; public EntityType entityType; }
		public class Response : GluonResponse
		{
			public List<RankedLeaderboardEntry> entries = new List<RankedLeaderboardEntry>();
			public long totalEntries;
		}
	}

	public class SetLeaderboardEntryMessage : GluonMessage<SetLeaderboardEntryMessage.Request, GluonResponse>
	{
		public class Request { public string leaderboardName; public string ownerId; public long value; public string extraInfo; }
	}

	public class GetInboxStatusMessage : GluonMessage<object, GetInboxStatusMessage.Response>
	{
		public class Response : GluonResponse { public long totalMailCount; public long unreadMailCount; }
	}

	public class GetMailMessage : GluonMessage<GetMailMessage.Request, GetMailMessage.Response>
	{
		public class Request { public int pageIndex; public int pageSize; public bool unreadOnly; public List<string> tags; }
		public class Response : GluonResponse { public List<MailMessage> messages = new List<MailMessage>(); }
	}

	public class MarkMailAsReadMessage : GluonMessage<string, GluonResponse>
	{
	}

	public class DeleteMailMessage : GluonMessage<string, DeleteMailMessage.Response>
	{
		public class Response : GluonResponse
		{
			public string id;

			/// <summary>The outcome in the mail service's terms.</summary>
			public new DeleteMailStatus status
			{
				get
				{
					if (base.status == GluonResponseStatus.SUCCESS) return DeleteMailStatus.OK;
					return errorType == ErrorType.INVALID_MAIL_ID ? DeleteMailStatus.INVALID_MAIL_ID : DeleteMailStatus.FAILURE;
				}
			}
		}
	}

	public class SendMailMessage : GluonMessage<SendMailMessage.Request, SendMailMessage.Response>
	{
		public class Request { public string from; public string to; public string subject; public string body; public List<string> tags; }
		public class Response : GluonResponse { public string id; }
	}

	public class SendPrivateMessageMessage : GluonMessage<SendPrivateMessageMessage.Request, GluonResponse>
	{
		public class Request { public string toPlayerId; public string message; }
	}

	public class SetGroupAttributesMessage : GluonMessage<SetGroupAttributesMessage.Request, GluonResponse>
	{
		public class Request { public string groupName; public string groupType; public List<GroupAttribute> attributes; }
	}
}
