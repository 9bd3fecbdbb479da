// Stand-in for the game server SDK's settings (zenmetor.Telbeto.Config).
namespace zenmetor.Telbeto
{
	public static class Config
	{
		/// <summary>The server's address, set by Gluon.InitGluon: "inprocess://" and the endpoint's name.</summary>
		public static string edgeDistribtorUri = string.Empty;
	}
}
