// Stand-in for the game server SDK (zenmetor.Telbeto): a custom game server (CGS) request and its
// reply. The status names the callers compare with are GluonResponseStatus constants.
namespace zenmetor.Telbeto
{
	/// <summary>A CGS reply: payload is the reply's JSON text (on failure {"error_code": N, "op_type": ...}).</summary>
	public class CustomGameServerResponse : GluonResponse
	{
		public static class Status
		{
			public const GluonResponseStatus SUCCESS = GluonResponseStatus.SUCCESS;
		}

		public string payload;
		public string passthrough;

		public override string ToString()
		{
			return base.ToString() + ", passthrough: " + passthrough + ", payload: " + payload;
		}
	}

	public class CustomGameServerMessageResponse : CustomGameServerResponse
	{
		public static class STATUS
		{
			public const GluonResponseStatus SUCCESS = GluonResponseStatus.SUCCESS;
		}
	}

	public class CustomGameServerMessageMessage : GluonMessage<CustomGameServerMessageMessage.Request, CustomGameServerMessageMessage.Response>
	{
		public delegate void OnResponse(CustomGameServerMessageMessage message);

		public class Request
		{
			public string payload;
			public string cgsId;
			public string passthrough;
		}

		public class Response : CustomGameServerMessageResponse
		{
			public new static class Status
			{
				public const GluonResponseStatus OK = GluonResponseStatus.SUCCESS;
			}
		}
	}
}
