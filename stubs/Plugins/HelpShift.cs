// Stand-in for the HelpShift support plugin (Zenmetor.HelpShift): keeps the player's lifetime spend
// that the game reports and records each report in Analytics.Events; no support desk is reached.
using System.Globalization;

namespace Zenmetor
{
	public static class HelpShift
	{
		private static double _lifeTimeValue;

		public static void ResetLifeTimeValue()
		{
			_lifeTimeValue = 0;
			Analytics.Record("HelpShift", "ResetLifeTimeValue");
		}

		public static void TrackRevenueInUSD(double amount)
		{
			_lifeTimeValue += amount;
			Analytics.Record("HelpShift", "TrackRevenueInUSD " + amount.ToString(CultureInfo.InvariantCulture)
				+ " (lifetime " + _lifeTimeValue.ToString(CultureInfo.InvariantCulture) + ")");
		}
	}
}
