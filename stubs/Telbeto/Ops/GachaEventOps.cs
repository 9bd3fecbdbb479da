// Stand-in for the game's custom game server ops "event_state" and "event_config" of messageType
// "gacha": the gacha event (stubs/Telbeto/Data/gacha_event.json), the same for every player while it
// runs. Both answer the event's id, whether it runs now, its whole seconds left, its type
// ("event_type") and what it does to each gacha ("gachas", as the data file gives them).
using System;
using System.Collections;
using System.Globalization;
using zenmetor.Telbeto.Server;

namespace zenmetor.Telbeto.Ops
{
	public class GachaEventOps : CgsOps
	{
		private const string DataFile = "gacha_event.json";

		public override void Register()
		{
			GameServer.RegisterOp("gacha", "event_state", State);
			GameServer.RegisterOp("gacha", "event_config", State);
		}

		private static Hashtable State(CgsRequest request)
		{
			Hashtable data = ServerData.Load(DataFile);
			string id = data["event_id"] as string;
			if (string.IsNullOrEmpty(id)) throw new InvalidOperationException(DataFile + " has no event_id");
			TimeSpan left = Time(data, "end_time") - DateTime.UtcNow;

			Hashtable reply = new Hashtable();
			reply["op_type"] = request.opType;
			reply["event_id"] = id;
			reply["active"] = IsActive(data);
			reply["time_left"] = left > TimeSpan.Zero ? (long)Math.Ceiling(left.TotalSeconds) : 0;
			reply["event_type"] = data["event_type"];
			reply["gachas"] = data["gachas"];
			return reply;
		}

		/// <summary>The event's data when it runs now, else null.</summary>
		internal static Hashtable Running()
		{
			Hashtable data = ServerData.Load(DataFile);
			return IsActive(data) ? data : null;
		}

		private static bool IsActive(Hashtable data)
		{
			DateTime now = DateTime.UtcNow;
			return now >= Time(data, "start_time") && now < Time(data, "end_time");
		}

		private static DateTime Time(Hashtable data, string key)
		{
			DateTime time;
			if (!DateTime.TryParseExact(data[key] as string, "yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture, DateTimeStyles.AdjustToUniversal | DateTimeStyles.AssumeUniversal, out time))
			{
				throw new InvalidOperationException(DataFile + ": bad " + key);
			}
			return time;
		}
	}
}
