// Stand-in for the Kontagent and AdX analytics plugins (Zenmetor.Plugins.AStats): each event the game
// logs is recorded in Analytics.Events; nothing leaves the machine.
using System.Text;

namespace Zenmetor.Plugins.AStats
{
	public static class Kontagent
	{
		/// <summary>Kontagent is initialized by its first session (AStats.Kontagent.StartSession).</summary>
		public static bool Initialized
		{
			get { return global::AStats.Kontagent.HasStarted; }
		}

		public static void LogEvent(string eventName, KontagentEvent data)
		{
			Analytics.Record("Kontagent", data == null ? eventName : eventName + " " + data);
		}
	}

	/// <summary>The subtype levels (st1, st2, st3) of a Kontagent event, set one call after another.</summary>
	public class KontagentEvent
	{
		private string _st1;
		private string _st2;
		private string _st3;

		public KontagentEvent St1(string value)
		{
			_st1 = value;
			return this;
		}

		public KontagentEvent St2(string value)
		{
			_st2 = value;
			return this;
		}

		public KontagentEvent St3(string value)
		{
			_st3 = value;
			return this;
		}

		/// <summary>The levels that were set, e.g. "st1=GoogleGifting st2=RequestGift st3=Token".</summary>
		public override string ToString()
		{
			var sb = new StringBuilder();
			Append(sb, "st1", _st1);
			Append(sb, "st2", _st2);
			Append(sb, "st3", _st3);
			return sb.ToString();
		}

		private static void Append(StringBuilder sb, string key, string value)
		{
			if (value == null) return;
			if (sb.Length > 0) sb.Append(' ');
			sb.Append(key).Append('=').Append(value);
		}
	}

	/// <summary>The AdX install tracker.</summary>
	public static class AdX
	{
		public static void Init()
		{
			Analytics.Record("AdX", "Init");
		}
	}
}
