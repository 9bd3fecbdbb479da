// Stand-in for the Google Play Games services plugin (Zenmetor.Plugins.ASocial): this machine has no
// Play services, so the game's checks find it unsupported; a score it submits anyway is recorded in
// Analytics.Events.
namespace Zenmetor.Plugins.ASocial
{
	public static class PlayGameServices
	{
		public static bool IsPlayServicesSupportedOnDevice()
		{
			return false;
		}

		public static void SubmitScore(string leaderboardId, long score)
		{
			Analytics.Record("PlayGameServices", "SubmitScore " + leaderboardId + " " + score);
		}
	}
}
